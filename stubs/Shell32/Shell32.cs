// Stand-in for the Windows shell's COM automation library (Shell32), which this machine lacks.
// Only the members that QiiNinja calls: items are plain files, and a shortcut is a symbolic link
// whose target is read with readlink from libc.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object vDir);
    }

    public class ShellClass : Shell
    {
        public Folder NameSpace(object vDir)
        {
            // Namespace 0 is the desktop root, against which full paths resolve.
            return new Folder(vDir as string ?? "");
        }
    }

    public class Folder
    {
        private string m_Path;

        public Folder(string path)
        {
            m_Path = path;
        }

        public FolderItem ParseName(string bName)
        {
            return new FolderItem(System.IO.Path.Combine(m_Path, bName));
        }
    }

    public class FolderItem
    {
        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        private string m_Path;

        public FolderItem(string path)
        {
            m_Path = path;
        }

        public string Path
        {
            get { return m_Path; }
        }

        public bool IsFileSystem
        {
            get { return true; }
        }

        public bool IsLink
        {
            get { return GetLink != null; }
        }

        public object GetLink
        {
            get
            {
                byte[] target = new byte[4096];
                int length = readlink(m_Path, target, target.Length);
                if (length < 0)
                {
                    return null;
                }
                string targetPath = Encoding.UTF8.GetString(target, 0, length);
                return new ShellLinkObject(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(m_Path), targetPath));
            }
        }

        public FolderItemVerbs Verbs()
        {
            // A plain file has no shell verbs of its own here.
            return new FolderItemVerbs();
        }
    }

    public class ShellLinkObject
    {
        public ShellLinkObject(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class FolderItemVerbs : List<FolderItemVerb>
    {
        public FolderItemVerb Item(object index)
        {
            return this[(int)index];
        }
    }

    public abstract class FolderItemVerb
    {
        public abstract void DoIt();
    }
}
