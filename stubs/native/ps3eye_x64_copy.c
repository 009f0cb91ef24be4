/*
 * Stand-in for ps3eye_x64_copy, the PS3Eye camera driver that PS3EyeDocument.cs calls.
 *
 * init_cameras finds PS3EYE_CAMERA_COUNT cameras (environment variable, 0..16, default 1), each
 * with default settings, stopped; camera i has the path "usb-ps3eye-<i>". list_cameras writes each
 * path into its own 256-byte slot (zero padded) and returns the count (list_cameras(NULL) only
 * returns it). Output is 8-bit grey: 1 byte per pixel. read_camera fills width*height bytes of a
 * started camera from the binary PGM (P5, maxval up to 255) named by PS3EYE_FRAME_FILE, re-read on
 * every call, scaled nearest-neighbour to the started size when the sizes differ; with no such
 * file the frame is blank (zeros). Setters store and getters return, per camera; the settings do
 * not change the frame. Calls with an unknown camera index do nothing (getters return 0).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_CAMERAS 16
#define PATH_SLOT 256

typedef struct {
    char path[PATH_SLOT];
    int started, width, height, fps;
    int autoGain, autoWhiteBalance, hFlip, vFlip;
    unsigned char gain, exposure, sharpness, contrast, brightness, hue;
    unsigned char redBalance, blueBalance, greenBalance;
} Camera;

static Camera cameras[MAX_CAMERAS];
static int cameraCount;

static Camera *camera(int idx)
{
    return (idx >= 0 && idx < cameraCount) ? &cameras[idx] : NULL;
}

void preinit_concurrency_runtime(void)
{
}

void init_cameras(void)
{
    const char *env = getenv("PS3EYE_CAMERA_COUNT");
    char *end;
    long n = 1;
    int i;
    if (env != NULL && env[0] != '\0') {
        n = strtol(env, &end, 10);
        if (*end != '\0' || n < 0)
            n = 1;
        if (n > MAX_CAMERAS)
            n = MAX_CAMERAS;
    }
    memset(cameras, 0, sizeof cameras);
    cameraCount = (int)n;
    for (i = 0; i < cameraCount; i++) {
        Camera *c = &cameras[i];
        snprintf(c->path, sizeof c->path, "usb-ps3eye-%d", i);
        c->gain = 20;
        c->exposure = 120;
        c->sharpness = 0;
        c->contrast = 37;
        c->brightness = 20;
        c->hue = 143;
        c->redBalance = c->blueBalance = c->greenBalance = 128;
    }
}

void uninit_cameras(void)
{
    memset(cameras, 0, sizeof cameras);
    cameraCount = 0;
}

int list_cameras(char *paths)
{
    int i;
    if (paths != NULL)
        for (i = 0; i < cameraCount; i++)
            memcpy(paths + i * PATH_SLOT, cameras[i].path, PATH_SLOT);
    return cameraCount;
}

int get_camera_index(const char *path)
{
    int i;
    if (path == NULL)
        return -1;
    for (i = 0; i < cameraCount; i++)
        if (strcmp(cameras[i].path, path) == 0)
            return i;
    return -1;
}

void start_camera(int idx, int width, int height, int fps)
{
    Camera *c = camera(idx);
    if (c == NULL || width <= 0 || height <= 0)
        return;
    c->width = width;
    c->height = height;
    c->fps = fps;
    c->started = 1;
}

void stop_camera(int idx)
{
    Camera *c = camera(idx);
    if (c != NULL)
        c->started = 0;
}

unsigned int getOutputBytesPerPixel(int idx)
{
    return camera(idx) != NULL ? 1 : 0;
}

/* Reads the next header number of a PGM, skipping white space and # comments; -1 on error. */
static long pgmNumber(FILE *f)
{
    int ch;
    long v = 0;
    for (;;) {
        ch = fgetc(f);
        if (ch == '#')
            while (ch != '\n' && ch != EOF)
                ch = fgetc(f);
        else if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
            break;
    }
    if (ch < '0' || ch > '9')
        return -1;
    while (ch >= '0' && ch <= '9') {
        v = v * 10 + (ch - '0');
        if (v > 100000)
            return -1;
        ch = fgetc(f);
    }
    /* exactly one white space character ends a number (after maxval it starts the pixels) */
    return (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n') ? v : -1;
}

/* Fills buf (width*height) from the PGM frame file; returns 0 if there is no usable file. */
static int readFrame(unsigned char *buf, int width, int height)
{
    const char *path = getenv("PS3EYE_FRAME_FILE");
    FILE *f;
    long pw, ph, maxval;
    unsigned char *pix;
    int ok = 0, x, y;
    if (path == NULL || path[0] == '\0' || (f = fopen(path, "rb")) == NULL)
        return 0;
    if (fgetc(f) == 'P' && fgetc(f) == '5'
        && (pw = pgmNumber(f)) > 0 && (ph = pgmNumber(f)) > 0
        && (maxval = pgmNumber(f)) > 0 && maxval <= 255
        && (pix = malloc((size_t)pw * (size_t)ph)) != NULL) {
        if (fread(pix, 1, (size_t)pw * (size_t)ph, f) == (size_t)pw * (size_t)ph) {
            for (y = 0; y < height; y++)
                for (x = 0; x < width; x++)
                    buf[(size_t)y * width + x] =
                        pix[(size_t)(y * ph / height) * pw + (size_t)(x * pw / width)];
            ok = 1;
        }
        free(pix);
    }
    fclose(f);
    return ok;
}

void read_camera(int idx, unsigned char *buf)
{
    Camera *c = camera(idx);
    if (c == NULL || !c->started || buf == NULL)
        return;
    if (!readFrame(buf, c->width, c->height))
        memset(buf, 0, (size_t)c->width * (size_t)c->height);
}

/* Setters and getters: a C# bool is a 4-byte int, a C# byte an unsigned char. */
#define BOOL_PROPERTY(setter, getter, field) \
    void setter(int idx, int val) { Camera *c = camera(idx); if (c != NULL) c->field = val != 0; } \
    int getter(int idx) { Camera *c = camera(idx); return c != NULL ? c->field : 0; }
#define BYTE_PROPERTY(setter, getter, field) \
    void setter(int idx, unsigned char val) { Camera *c = camera(idx); if (c != NULL) c->field = val; } \
    unsigned char getter(int idx) { Camera *c = camera(idx); return c != NULL ? c->field : 0; }

BOOL_PROPERTY(setAutoGain, getAutoGain, autoGain)
BOOL_PROPERTY(setAutoWhiteBalance, getAutoWhiteBalance, autoWhiteBalance)
BOOL_PROPERTY(setHFlip, getHFlip, hFlip)
BOOL_PROPERTY(setVFlip, getVFlip, vFlip)
BYTE_PROPERTY(setGain, getGain, gain)
BYTE_PROPERTY(setExposure, getExposure, exposure)
BYTE_PROPERTY(setSharpness, getSharpness, sharpness)
BYTE_PROPERTY(setContrast, getContrast, contrast)
BYTE_PROPERTY(setBirghtness, getBirghtness, brightness) /* misspelt as the driver exports it */
BYTE_PROPERTY(setHue, getHue, hue)
BYTE_PROPERTY(setRedBalance, getRedBalance, redBalance)
BYTE_PROPERTY(setBlueBalance, getBlueBalance, blueBalance)
BYTE_PROPERTY(setGreenBalance, getGreenBalance, greenBalance)
