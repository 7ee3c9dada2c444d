/*
 * Detects a second running copy by creating a named mutex with initial ownership and keeping the
 * error code left by that call. The handle is held for the object's lifetime, and the finalizer
 * releases and closes it. IsAnotherInstanceRunning compares that saved code with
 * ERROR_ALREADY_EXISTS.
 */
using System;

using System.Runtime.InteropServices;

namespace QiiNinja.Core.Utils
{
  public class LimitSingleInstance
  {
    public const int ERROR_ALREADY_EXISTS = 183;

    int m_LastWin32Error = 0;
    IntPtr m_hMutex = IntPtr.Zero;

    public LimitSingleInstance(string MutexName)
    {
      // The last error is cleared before the create, so the code read right after it comes from
      // that call and not from an earlier one.
      LimitSingleInstance.SetLastError(0);
      m_hMutex = LimitSingleInstance.CreateMutex(IntPtr.Zero, true, MutexName);
      m_LastWin32Error = Marshal.GetLastWin32Error();
    }

    /// <summary>
    /// Releases ownership and closes the handle only when the finalizer runs, so the mutex is held
    /// as long as this object stays reachable.
    /// </summary>
    ~LimitSingleInstance()
    {
      if (m_hMutex != IntPtr.Zero)
      {
        LimitSingleInstance.SetLastError(0);
        LimitSingleInstance.ReleaseMutex(m_hMutex);
        LimitSingleInstance.CloseHandle(m_hMutex);
        m_hMutex = IntPtr.Zero;
        m_LastWin32Error = Marshal.GetLastWin32Error();
      }
    }

    public bool IsAnotherInstanceRunning()
    {
      // The answer is fixed at construction: it is true only if a mutex with this name already
      // existed when the constructor ran.
      return (ERROR_ALREADY_EXISTS == m_LastWin32Error);
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool ReleaseMutex(IntPtr hMutex);

    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool CloseHandle(IntPtr hObject);

    [DllImport("kernel32.dll")]
    static extern void SetLastError(uint dwErrCode);
  }
}
