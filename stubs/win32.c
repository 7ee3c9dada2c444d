/* Stand-in for the Windows DLLs that QiiNinja calls through DllImport, which this machine lacks:
 * user32 (RegisterHotKey, UnregisterHotKey on X11, DestroyIcon), kernel32 (CreateMutex,
 * ReleaseMutex, CloseHandle, SetLastError), shfolder (SHGetFolderPath) and shell32
 * (SHGetFileInfo). The build compiles it once for each of those names. Errors are reported
 * through errno, which Mono keeps as the last Win32 error. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183
#define ERROR_HOTKEY_ALREADY_REGISTERED 1409
#define ERROR_HOTKEY_NOT_REGISTERED 1419
#define MOD_ALT 1
#define MOD_CONTROL 2
#define MOD_SHIFT 4
#define MOD_WIN 8
#define MAX_HOTKEYS 16

typedef struct { unsigned long hwnd; int id; int keycode; unsigned int state; } hotkey_t;

static Display *display;
static hotkey_t hotkeys[MAX_HOTKEYS];
static int grab_failed;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
/* NumLock and CapsLock must not stop the hotkey from firing. */
static const unsigned int ignored_masks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

static int on_x_error(Display *d, XErrorEvent *e)
{
    grab_failed = 1;
    return 0;
}

/* Posts WM_HOTKEY to the form's window in the way Mono's Windows Forms reads posted messages. */
static void *watch_hotkeys(void *unused)
{
    Atom post_message = XInternAtom(display, "_SWF_PostMessageAtom", False);
    for (;;)
    {
        pthread_mutex_lock(&lock);
        while (XPending(display))
        {
            XEvent event;
            XNextEvent(display, &event);
            for (int i = 0; event.type == KeyPress && i < MAX_HOTKEYS; i++)
            {
                hotkey_t *hotkey = &hotkeys[i];
                if (hotkey->hwnd && hotkey->keycode == (int)event.xkey.keycode
                    && hotkey->state == (event.xkey.state & ~(LockMask | Mod2Mask)))
                {
                    XEvent message;
                    memset(&message, 0, sizeof(message));
                    message.xclient.type = ClientMessage;
                    message.xclient.window = hotkey->hwnd;
                    message.xclient.message_type = post_message;
                    message.xclient.format = 32;
                    message.xclient.data.l[0] = hotkey->hwnd;
                    message.xclient.data.l[1] = 0x0312;
                    message.xclient.data.l[2] = hotkey->id;
                    XSendEvent(display, hotkey->hwnd, False, 0, &message);
                    XFlush(display);
                }
            }
        }
        pthread_mutex_unlock(&lock);
        usleep(20000);
    }
    return NULL;
}

static KeySym keysym_of(unsigned int vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7b) return XK_F1 + (vk - 0x70);
    if (vk == 0x20) return XK_space;
    return NoSymbol;
}

static void grab(hotkey_t *hotkey, int on)
{
    Window root = DefaultRootWindow(display);
    for (int i = 0; i < 4; i++)
    {
        if (on)
            XGrabKey(display, hotkey->keycode, hotkey->state | ignored_masks[i], root, False, GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(display, hotkey->keycode, hotkey->state | ignored_masks[i], root);
    }
}

int RegisterHotKey(unsigned long hwnd, int id, unsigned int modifiers, unsigned int vk)
{
    int result = 0;
    pthread_mutex_lock(&lock);
    if (!display && (display = XOpenDisplay(NULL)))
    {
        pthread_t thread;
        XSetErrorHandler(on_x_error);
        pthread_create(&thread, NULL, watch_hotkeys, NULL);
    }
    KeySym keysym = keysym_of(vk);
    hotkey_t *hotkey = NULL;
    for (int i = 0; i < MAX_HOTKEYS && !hotkey; i++)
        if (!hotkeys[i].hwnd) hotkey = &hotkeys[i];
    if (display && hotkey && keysym != NoSymbol)
    {
        hotkey->id = id;
        hotkey->keycode = XKeysymToKeycode(display, keysym);
        hotkey->state = (modifiers & MOD_ALT ? Mod1Mask : 0) | (modifiers & MOD_CONTROL ? ControlMask : 0)
                      | (modifiers & MOD_SHIFT ? ShiftMask : 0) | (modifiers & MOD_WIN ? Mod4Mask : 0);
        grab_failed = 0;
        grab(hotkey, 1);
        XSync(display, False);
        if (grab_failed)
        {
            grab(hotkey, 0);
            XSync(display, False);
        }
        else
        {
            hotkey->hwnd = hwnd;
            result = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    errno = result ? 0 : ERROR_HOTKEY_ALREADY_REGISTERED;
    return result;
}

int UnregisterHotKey(unsigned long hwnd, int id)
{
    int result = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_HOTKEYS; i++)
    {
        if (hotkeys[i].hwnd == hwnd && hotkeys[i].id == id && hwnd)
        {
            grab(&hotkeys[i], 0);
            XSync(display, False);
            hotkeys[i].hwnd = 0;
            result = 1;
        }
    }
    pthread_mutex_unlock(&lock);
    errno = result ? 0 : ERROR_HOTKEY_NOT_REGISTERED;
    return result;
}

/* A named mutex is a lock on a file of that name in the temporary folder, so a second
 * CreateMutex of the same name, in this process or another, finds it taken. */
void *CreateMutex(void *attributes, int initial_owner, const char *name)
{
    char path[4096];
    const char *folder = getenv("TMPDIR");
    snprintf(path, sizeof(path), "%s/%s.mutex", folder ? folder : "/tmp", name);
    int fd = open(path, O_RDWR | O_CREAT, 0600);
    if (fd < 0)
        return NULL;
    errno = flock(fd, LOCK_EX | LOCK_NB) == 0 ? 0 : ERROR_ALREADY_EXISTS;
    return (void *)(long)(fd + 1);
}

/* Ownership is not modelled: the name stays taken until its handle is closed. */
int ReleaseMutex(void *mutex)
{
    errno = 0;
    return 1;
}

int CloseHandle(void *handle)
{
    errno = 0;
    return close((int)(long)handle - 1) == 0;
}

void SetLastError(unsigned int code)
{
    errno = code;
}

/* The special folders QiiNinja asks for: the user's under $HOME, All Users' under $ALLUSERSPROFILE. */
int SHGetFolderPath(void *owner, int folder, void *token, int flags, char *path)
{
    const char *root = getenv(folder == 22 || folder == 31 ? "ALLUSERSPROFILE" : "HOME");
    const char *name = folder == 11 || folder == 22 ? "Start Menu" : folder == 6 || folder == 31 ? "Favorites" : NULL;
    path[0] = 0;
    if (!root || !name)
        return 0x80004005;
    snprintf(path, 260, "%s/%s", root, name);
    return 0;
}

typedef struct { void *icon; } file_info_t;
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
extern int GdipDisposeImage(void *image);

/* Under Mono an icon handle is a GDI+ bitmap: an existing path gets a blank 32x32 one. */
void *SHGetFileInfo(const char *path, unsigned int attributes, file_info_t *info, unsigned int size, unsigned int flags)
{
    if (!path || access(path, F_OK) != 0)
        return NULL;
    void *bitmap = NULL;
    if (GdipCreateBitmapFromScan0(32, 32, 0, 0x26200A, NULL, &bitmap) != 0)
        return NULL;
    info->icon = bitmap;
    return (void *)1;
}

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
