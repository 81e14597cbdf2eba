/*
 * Stand-in for the Windows functions the bridge imports from KERNEL32.dll, USER32.dll and
 * user32.dll, for running under Mono on Linux (mapped by the library's dllmap config). It is not
 * Windows: it does only what the bridge needs of each function.
 *
 * Compiled against Mono's headers but not linked with libmono: the calls resolve to the Mono
 * runtime that loads this library.
 */
#include <stdint.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/class.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>

/* libgdiplus, the drawing library that Mono's System.Drawing uses. */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x26200A

static uintptr_t pointer_secret;

/* A secret chosen once per process; encoded pointers are XORed with it. */
static uintptr_t secret(void)
{
	while (pointer_secret == 0)
	{
		pointer_secret = ((uintptr_t)time(NULL) << 16) ^ ((uintptr_t)getpid() << 4) ^ (uintptr_t)&pointer_secret;
	}
	return pointer_secret;
}

void *EncodePointer(void *ptr)
{
	return (void *)((uintptr_t)ptr ^ secret());
}

void *DecodePointer(void *ptr)
{
	return (void *)((uintptr_t)ptr ^ secret());
}

/*
 * Posts a message to a window of Mono's Windows Forms, into the queue of the thread that owns it,
 * through System.Windows.Forms.XplatUI.PostMessage in the current domain.
 */
int PostMessageA(void *hWnd, unsigned int Msg, unsigned int wParam, int lParam)
{
	MonoImage *image = mono_image_loaded("System.Windows.Forms");
	MonoClass *xplatui;
	MonoMethod *post;
	MonoObject *exception = NULL;
	MonoObject *result;
	intptr_t hwnd = (intptr_t)hWnd;
	int32_t msg = (int32_t)Msg;
	intptr_t wparam = (intptr_t)wParam;
	intptr_t lparam = (intptr_t)lParam;
	void *args[4] = { &hwnd, &msg, &wparam, &lparam };

	if (image == NULL)
	{
		return 0;
	}
	xplatui = mono_class_from_name(image, "System.Windows.Forms", "XplatUI");
	post = mono_class_get_method_from_name(xplatui, "PostMessage", 4);
	result = mono_runtime_invoke(post, NULL, args, &exception);
	if (exception != NULL || result == NULL)
	{
		return 0;
	}
	return *(MonoBoolean *)mono_object_unbox(result) ? 1 : 0;
}

/*
 * The icon's art is not available here, so every icon is a blank 32x32 placeholder: a libgdiplus
 * image, which is what Mono's Icon.FromHandle takes as an icon handle.
 */
void *LoadIconA(void *hInstance, const char *lpIconName)
{
	void *bitmap = NULL;

	if (GdipCreateBitmapFromScan0(32, 32, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
	{
		return NULL;
	}
	return bitmap;
}

int DestroyIcon(void *hIcon)
{
	return GdipDisposeImage(hIcon) == 0;
}
