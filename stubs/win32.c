/* Stand-in for the two Windows calls that SAC imports (User32.dll GetKeyState, Kernel32.dll
   FreeConsole); App.config maps both DLL names to this library. Key state is read from the X
   display. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <pthread.h>

static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Virtual-key code, then the one or two X key symbols that stand for it. */
static const struct { unsigned char vk; KeySym a, b; } keys[] = {
    {0x08, XK_BackSpace}, {0x09, XK_Tab}, {0x0D, XK_Return}, {0x10, XK_Shift_L, XK_Shift_R},
    {0x11, XK_Control_L, XK_Control_R}, {0x12, XK_Alt_L, XK_Alt_R}, {0x1B, XK_Escape},
    {0x20, XK_space}, {0x25, XK_Left}, {0x26, XK_Up}, {0x27, XK_Right}, {0x28, XK_Down},
    {0xA0, XK_Shift_L}, {0xA1, XK_Shift_R}, {0xA2, XK_Control_L}, {0xA3, XK_Control_R},
    {0xA4, XK_Alt_L}, {0xA5, XK_Alt_R, XK_ISO_Level3_Shift}, {0xBA, XK_semicolon},
    {0xBB, XK_equal}, {0xBC, XK_comma}, {0xBD, XK_minus}, {0xBE, XK_period}, {0xBF, XK_slash},
    {0xC0, XK_grave}, {0xDB, XK_bracketleft}, {0xDC, XK_backslash}, {0xDD, XK_bracketright},
    {0xDE, XK_apostrophe},
};

static int down(const char *map, KeySym s)
{
    KeyCode c = s ? XKeysymToKeycode(dpy, s) : 0;
    return c && (map[c >> 3] >> (c & 7) & 1);
}

/* The high-order bit (0x8000) is set while the key is down, else 0. */
short GetKeyState(unsigned char vk)
{
    KeySym a = 0, b = 0;
    char map[32];
    int r = 0;
    if (vk >= '0' && vk <= '9')
        a = XK_0 + vk - '0';
    else if (vk >= 'A' && vk <= 'Z')
        a = XK_a + vk - 'A';
    else if (vk >= 0x70 && vk <= 0x7B)
        a = XK_F1 + vk - 0x70;
    else
        for (unsigned i = 0; i < sizeof keys / sizeof *keys; i++)
            if (keys[i].vk == vk)
                a = keys[i].a, b = keys[i].b;
    if (!a)
        return 0;
    pthread_mutex_lock(&lock);
    if (!dpy)
        dpy = XOpenDisplay(NULL);
    if (dpy && XQueryKeymap(dpy, map))
        r = down(map, a) || down(map, b);
    pthread_mutex_unlock(&lock);
    return r ? (short)0x8000 : 0;
}

void FreeConsole(void)
{
}
