/* Stand-in for user32.dll's DestroyIcon, for running under Mono off Windows.
   There, Bitmap.GetHicon hands out a libgdiplus image, so destroying the icon disposes that image. */
extern int GdipDisposeImage(void *image);

int DestroyIcon(void *hIcon)
{
    return GdipDisposeImage(hIcon) == 0;
}
