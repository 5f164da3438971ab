/* Stand-in for the iPhone's native side of the app: the "__Internal" functions that src/AppStore.cs
   declares. It is not the device: each function hands its call, by name and with its text arguments,
   to the managed iPhone stand-in (stubs/UnityEngine/IPhoneDevice.cs) through the one function pointer
   that the stand-in registers, and returns its answer. Built by UnityEngine.csproj with the system's
   C compiler. */
#include <stdint.h>

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

typedef int64_t (*iphone_call)(const char *method, int32_t argc, const char **argv);

static iphone_call managed;

EXPORT void iphone_register(iphone_call call) { managed = call; }

static int64_t forward(const char *method, int32_t argc, const char **argv)
{
    return managed ? managed(method, argc, argv) : 0;
}

EXPORT int32_t _BuyItem(const char *productId, const char *gameObjectName, const char *method, const char *extra)
{
    const char *a[] = { productId, gameObjectName, method, extra };
    return forward("_BuyItem", 4, a) != 0;
}

EXPORT void _SaveVideo(const char *path, const char *gameObjectName, const char *method)
{
    const char *a[] = { path, gameObjectName, method };
    forward("_SaveVideo", 3, a);
}

EXPORT void _SavePhoto(const char *path, const char *gameObjectName, const char *method)
{
    const char *a[] = { path, gameObjectName, method };
    forward("_SavePhoto", 3, a);
}

EXPORT int32_t _CameraEnable(void) { return forward("_CameraEnable", 0, 0) != 0; }

EXPORT int32_t _EnablePhoto(void) { return forward("_EnablePhoto", 0, 0) != 0; }

EXPORT void _openWebView(const char *uri, const char *title)
{
    const char *a[] = { uri, title };
    forward("_openWebView", 2, a);
}

EXPORT int64_t _GetStoragespace(void) { return forward("_GetStoragespace", 0, 0); }

EXPORT void _ThirdPlatformLogin(const char *platform, const char *appId, const char *gameObjectName, const char *method)
{
    const char *a[] = { platform, appId, gameObjectName, method };
    forward("_ThirdPlatformLogin", 4, a);
}

EXPORT void _Play(const char *url, const char *gameObjectName, const char *method)
{
    const char *a[] = { url, gameObjectName, method };
    forward("_Play", 3, a);
}

EXPORT int32_t _HasWeiXin(const char *appId)
{
    const char *a[] = { appId };
    return forward("_HasWeiXin", 1, a) != 0;
}

EXPORT void _WxShare(const char *appId, const char *imagePath, const char *scene, const char *title, const char *description, const char *webpageUrl)
{
    const char *a[] = { appId, imagePath, scene, title, description, webpageUrl };
    forward("_WxShare", 6, a);
}

EXPORT void _WbShare(const char *title, const char *description, const char *imagePath, const char *webpageUrl)
{
    const char *a[] = { title, description, imagePath, webpageUrl };
    forward("_WbShare", 4, a);
}

EXPORT void _openQRCodeScanner(const char *p)
{
    const char *a[] = { p };
    forward("_openQRCodeScanner", 1, a);
}
