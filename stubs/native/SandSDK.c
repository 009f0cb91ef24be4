/*
 * Stand-in for the SandSDK tracking library and its camera capture (a device): only the functions
 * that SandSDKWrapper's methods call. Detectors are handles with their size and type; config and
 * camera properties are kept per handle and given back; Run/Stop mark a detector running.
 *
 * Touches come from a text file named by the environment variable SANDSDK_TOUCH_FILE, re-read on
 * every results call. One touch per line: "camera x y [r]" (camera an integer, x y r numbers with
 * a '.' decimal point, r 0 when left out); blank lines and lines starting with '#' are skipped, as
 * are lines that do not parse. x and y are in 0..1 of the camera frame. "camera" is the number of
 * the camera detector: the PS3Eye and USB camera detectors are numbered 0, 1, 2... in the order
 * they were created since the last InitLibrary. A running camera detector gives one frame
 * (frameNum 1) whose envelopes are that camera's lines in file order (idx 0, 1, ...; at most 128);
 * with no file, or no line for it, the frame has no envelopes. A stopped detector gives frameNum 0.
 * When the detector's config has kc.effective set, x and y are mapped from the bounding box of the
 * four keystone corners to 0..1: x' = (x - minX) / (maxX - minX), y' = (y - minY) / (maxY - minY)
 * (points outside the box come out outside 0..1 and are still reported); r is passed unchanged.
 * With kc.effective 0, x and y pass through. Flip and rotate are only stored.
 *
 * InitLibrary (re)starts the library and forgets earlier detectors; handle numbers are never reused.
 * Before InitLibrary every call answers NOT_INITIALIZED, an unknown handle INVALID_PARAMETER, a call
 * that does not fit the detector's kind INVALID_CALLING. RunCamPSEye needs InitPS3Eye first
 * (DEVICE_ERROR otherwise); UninitPS3Eye stops the PS3Eye detectors.
 *
 * Everything else answers as a device with nothing in view: passive depth results hold no tools or
 * terrain, colour blocks are all unused (status -1), no colour calibration positions, colour
 * calibration and DetectKC find nothing (OPERATION_ERROR).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum {
    SUCCESS = 0, NOT_INITIALIZED = -2, FILE_ACCESS_ERROR = -3, MEMORY_ERROR = -4,
    INVALID_PARAMETER = -5, INVALID_CALLING = -6, DEVICE_ERROR = -7, OPERATION_ERROR = -8
};

/* DATA_TYPE: capture source in bits 8..15, data kind in bits 4..6, bytes per sample in bits 0..3. */
#define SOURCE_MASK 0xFF00
#define SRC_PASSIVE 0x0000
#define SRC_USB 0x1000
#define SRC_PSEYE 0x1100
#define SRC_KINECT 0x1200

#define MAX_DETECTORS 16
#define MAX_CIRCLES 128
#define MAX_FRAMES 8
#define COLOR_BLOCK_NUM 60
#define CALIB_POS_NUM 5

/* Layouts as SandSDKWrapper.cs marshals them (sizes checked at compile time below). */
typedef struct { float x, y; } V2;
typedef struct { float x, y, z; } V3;
typedef struct { unsigned int h; } Handle;
typedef struct { V3 pos, direction, scale; int type, index; } Object3D;
typedef struct {
    int frameDelay;
    Object3D tools[MAX_DETECTORS], terrains[MAX_DETECTORS];
    int toolNum, terrainNum;
} Result;
typedef struct { float x, y, r; int idx; } Circle;
typedef struct { int frameDelay; Circle envelope[MAX_CIRCLES]; int envelopeNum; } OcclusionResult;
typedef struct { int frameNum; OcclusionResult oclusionResult[MAX_FRAMES]; } BufferedOcclusionResult;
typedef struct {
    char fourcc[4];
    int autoGain, autoExposure, autoWhiteBalance;
    float gain, exposure, whiteBalanceBlue, whiteBalanceRed, whiteBalanceGreen;
    float brightness, contrast, saturation, hue, sharpness, gamma, focus, autoFocus;
    int hFlip, vFlip;
} CameraProperty;
typedef struct { int effective; V2 corners[4]; } KeystoneCorrection;
typedef struct {
    unsigned int detectionType;
    unsigned short physicalNear, physicalFar, sandNear, sandFar;
    unsigned int blockHeightThreshold;
    unsigned int occlusionRadius, occlusionMinTexLength, occlusionThreshold;
    unsigned int lightRadius, lightMinTexLength, lightThreshold;
    KeystoneCorrection kc;
    unsigned int showDebugWindow;
    int flip, rotate;
} Config;
typedef struct { float h, s, i; } ColorHSI;
typedef struct {
    V2 npos, depthPos, colorPos;
    float rotateAngle;
    int colorType, status, ifchecked, msec;
    ColorHSI hsi;
} ColorBlock;
typedef struct { ColorBlock item[COLOR_BLOCK_NUM]; } ColorBlockResult;
typedef struct { int num; V2 nPos[CALIB_POS_NUM]; } ColorCalibPos;

#define SIZE_CHECK(name, type, size) typedef char name[(sizeof(type) == (size)) ? 1 : -1]
SIZE_CHECK(size_handle, Handle, 4);
SIZE_CHECK(size_result, Result, 1420);
SIZE_CHECK(size_occlusion, OcclusionResult, 2056);
SIZE_CHECK(size_buffered, BufferedOcclusionResult, 16452);
SIZE_CHECK(size_camprop, CameraProperty, 76);
SIZE_CHECK(size_config, Config, 88);
SIZE_CHECK(size_kc, KeystoneCorrection, 36);
SIZE_CHECK(size_colorblocks, ColorBlockResult, 3360);
SIZE_CHECK(size_calibpos, ColorCalibPos, 44);

typedef struct {
    int used;
    unsigned int id;
    int width, height, type;
    int camera;         /* camera detector number for the touch file, -1 for other detectors */
    int running;
    int runWidth, runHeight, fps, camIdx;
    char usbPath[256];
    int detected;       /* depth frames given to Detect */
    Config config;
    CameraProperty prop;
} Detector;

static Detector detectors[MAX_DETECTORS];
static int libInited;
static int ps3eyeInited;
static int cameraCount;
static unsigned int nextId = 1; /* never reused, so a handle from before InitLibrary stays unknown */

static int source(const Detector *d) { return d->type & SOURCE_MASK; }
static int isCamera(const Detector *d) { return source(d) == SRC_USB || source(d) == SRC_PSEYE; }

static void clearAll(void)
{
    memset(detectors, 0, sizeof detectors);
    ps3eyeInited = 0;
    cameraCount = 0;
}

/* Finds a live handle: NOT_INITIALIZED before InitLibrary, INVALID_PARAMETER if unknown. */
static int lookup(unsigned int h, Detector **out)
{
    int i;
    if (!libInited)
        return NOT_INITIALIZED;
    for (i = 0; i < MAX_DETECTORS; i++) {
        if (detectors[i].used && detectors[i].id == h) {
            *out = &detectors[i];
            return SUCCESS;
        }
    }
    return INVALID_PARAMETER;
}

/* lookup, then INVALID_CALLING for a detector of another kind */
static int lookupKind(unsigned int h, int kind, Detector **out)
{
    int rc = lookup(h, out);
    if (rc == SUCCESS && source(*out) != kind)
        return INVALID_CALLING;
    return rc;
}

int InitLibrary(void)
{
    /* (Re)starts the library: detectors made before are forgotten, camera numbers start at 0. */
    clearAll();
    libInited = 1;
    return SUCCESS;
}

void FinalLibrary(void)
{
    clearAll();
    libInited = 0;
}

static int validType(int type)
{
    int src = type & SOURCE_MASK, kind = type & 0xF0, len = type & 0x0F;
    if ((type & ~0xFFFF) != 0)
        return 0;
    if (src != SRC_PASSIVE && src != SRC_USB && src != SRC_PSEYE && src != SRC_KINECT)
        return 0;
    if ((type & 0xFF) == 0)
        return src != SRC_PASSIVE;
    return (kind == 0x10 || kind == 0x20 || kind == 0x40) && len >= 1 && len <= 4;
}

int CreateImageProcessor(int width, int height, int imageType, Handle *ppIP)
{
    int i;
    Detector *d = NULL;
    if (!libInited)
        return NOT_INITIALIZED;
    if (ppIP == NULL || width <= 0 || height <= 0 || !validType(imageType))
        return INVALID_PARAMETER;
    if ((imageType & SOURCE_MASK) == SRC_PSEYE
        && !((width == 320 && height == 240) || (width == 640 && height == 480)))
        return INVALID_PARAMETER;
    for (i = 0; i < MAX_DETECTORS && d == NULL; i++)
        if (!detectors[i].used)
            d = &detectors[i];
    if (d == NULL)
        return MEMORY_ERROR;

    memset(d, 0, sizeof *d);
    d->used = 1;
    d->id = nextId++;
    d->width = width;
    d->height = height;
    d->type = imageType;
    d->camera = isCamera(d) ? cameraCount++ : -1;

    d->config.detectionType = 0x0003; /* DETECTION_OCCLUSION_ENVELOPE */
    d->config.physicalNear = 500;
    d->config.physicalFar = 4000;
    d->config.sandNear = 800;
    d->config.sandFar = 1200;
    d->config.blockHeightThreshold = 10;
    d->config.occlusionRadius = 10;
    d->config.occlusionMinTexLength = 10;
    d->config.occlusionThreshold = 20;
    d->config.lightRadius = 10;
    d->config.lightMinTexLength = 20;
    d->config.lightThreshold = 225;
    d->config.kc.corners[1].x = 1;
    d->config.kc.corners[2].y = 1;
    d->config.kc.corners[3].x = 1;
    d->config.kc.corners[3].y = 1;

    memcpy(d->prop.fourcc, "GREY", 4);
    d->prop.gain = 20;
    d->prop.exposure = 120;
    d->prop.whiteBalanceBlue = 128;
    d->prop.whiteBalanceRed = 128;
    d->prop.whiteBalanceGreen = 128;
    d->prop.brightness = 20;
    d->prop.contrast = 37;
    d->prop.saturation = 64;
    d->prop.hue = 143;
    d->prop.gamma = 1;

    ppIP->h = d->id;
    return SUCCESS;
}

int SetConfig(const Config *conf, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d), i;
    float minX, maxX, minY, maxY;
    if (rc != SUCCESS)
        return rc;
    if (conf == NULL)
        return INVALID_PARAMETER;
    if (conf->kc.effective) {
        /* Keystone corners must span an area, or nothing could be mapped to 0..1. */
        minX = maxX = conf->kc.corners[0].x;
        minY = maxY = conf->kc.corners[0].y;
        for (i = 1; i < 4; i++) {
            if (conf->kc.corners[i].x < minX) minX = conf->kc.corners[i].x;
            if (conf->kc.corners[i].x > maxX) maxX = conf->kc.corners[i].x;
            if (conf->kc.corners[i].y < minY) minY = conf->kc.corners[i].y;
            if (conf->kc.corners[i].y > maxY) maxY = conf->kc.corners[i].y;
        }
        if (!(maxX > minX) || !(maxY > minY))
            return INVALID_PARAMETER;
    }
    d->config = *conf;
    return SUCCESS;
}

int GetConfig(Config *conf, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    if (rc != SUCCESS)
        return rc;
    if (conf == NULL)
        return INVALID_PARAMETER;
    *conf = d->config;
    return SUCCESS;
}

int GetCamProperties(CameraProperty *pProp, int wait_for_init, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    (void)wait_for_init;
    if (rc != SUCCESS)
        return rc;
    if (!isCamera(d))
        return INVALID_CALLING;
    if (pProp == NULL)
        return INVALID_PARAMETER;
    *pProp = d->prop;
    return SUCCESS;
}

int SetCamProperties(const CameraProperty *pProp, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    if (rc != SUCCESS)
        return rc;
    if (!isCamera(d))
        return INVALID_CALLING;
    if (pProp == NULL)
        return INVALID_PARAMETER;
    d->prop = *pProp;
    return SUCCESS;
}

int RunCam(int w, int h, int camIdx, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_USB, &d);
    if (rc != SUCCESS)
        return rc;
    if (w <= 0 || h <= 0 || camIdx < 0)
        return INVALID_PARAMETER;
    d->runWidth = w;
    d->runHeight = h;
    d->camIdx = camIdx;
    d->running = 1;
    return SUCCESS;
}

int RunCamPSEye(int w, int h, int fps, const char *usbPath, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_PSEYE, &d);
    if (rc != SUCCESS)
        return rc;
    if (!((w == 320 && h == 240) || (w == 640 && h == 480)) || fps <= 0)
        return INVALID_PARAMETER;
    if (!ps3eyeInited)
        return DEVICE_ERROR;
    d->runWidth = w;
    d->runHeight = h;
    d->fps = fps;
    d->usbPath[0] = '\0';
    if (usbPath != NULL) {
        strncpy(d->usbPath, usbPath, sizeof d->usbPath - 1);
        d->usbPath[sizeof d->usbPath - 1] = '\0';
    }
    d->running = 1;
    return SUCCESS;
}

int StopCam(unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    if (rc != SUCCESS)
        return rc;
    if (source(d) == SRC_PASSIVE)
        return INVALID_CALLING;
    d->running = 0;
    return SUCCESS;
}

int InitPS3Eye(void)
{
    if (!libInited)
        return NOT_INITIALIZED;
    ps3eyeInited = 1;
    return SUCCESS;
}

int UninitPS3Eye(void)
{
    int i;
    if (!libInited)
        return NOT_INITIALIZED;
    /* Releasing the driver stops the PS3Eye cameras. */
    for (i = 0; i < MAX_DETECTORS; i++)
        if (detectors[i].used && source(&detectors[i]) == SRC_PSEYE)
            detectors[i].running = 0;
    ps3eyeInited = 0;
    return SUCCESS;
}

/* ---- passive depth detection ---- */

int Detect(const void *src, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_PASSIVE, &d);
    if (rc != SUCCESS)
        return rc;
    if (src == NULL)
        return INVALID_PARAMETER;
    d->detected++;
    return SUCCESS;
}

int GetResults(Result *result, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_PASSIVE, &d);
    if (rc != SUCCESS)
        return rc;
    if (result == NULL)
        return INVALID_PARAMETER;
    memset(result, 0, sizeof *result); /* nothing in view: no tools, no terrain */
    return SUCCESS;
}

/* ---- occlusion (touches) ---- */

/* Reads a number with a '.' decimal point (and optional exponent), whatever the C locale. */
static int readNumber(const char **ps, float *out)
{
    const char *s = *ps;
    double v = 0, scale = 1;
    int sign = 1, digits = 0, esign = 1, e = 0;
    while (*s == ' ' || *s == '\t')
        s++;
    if (*s == '+' || *s == '-')
        sign = (*s++ == '-') ? -1 : 1;
    for (; *s >= '0' && *s <= '9'; s++, digits++)
        v = v * 10 + (*s - '0');
    if (*s == '.')
        for (s++; *s >= '0' && *s <= '9'; s++, digits++)
            v += (*s - '0') * (scale /= 10);
    if (digits == 0)
        return 0;
    if (*s == 'e' || *s == 'E') {
        s++;
        if (*s == '+' || *s == '-')
            esign = (*s++ == '-') ? -1 : 1;
        if (!(*s >= '0' && *s <= '9'))
            return 0;
        for (; *s >= '0' && *s <= '9'; s++)
            e = e * 10 + (*s - '0');
        for (; e > 0; e--)
            v = esign > 0 ? v * 10 : v / 10;
    }
    if (*s != '\0' && *s != ' ' && *s != '\t' && *s != '\r' && *s != '\n')
        return 0;
    *out = (float)(sign * v);
    *ps = s;
    return 1;
}

/* Fills one frame with this camera's touches from the touch file. */
static void readTouches(const Detector *d, OcclusionResult *frame)
{
    const char *path = getenv("SANDSDK_TOUCH_FILE");
    char line[512];
    FILE *f;
    int i;
    float minX, maxX, minY, maxY;

    memset(frame, 0, sizeof *frame);
    if (path == NULL || path[0] == '\0' || (f = fopen(path, "r")) == NULL)
        return;

    minX = maxX = d->config.kc.corners[0].x;
    minY = maxY = d->config.kc.corners[0].y;
    for (i = 1; i < 4; i++) {
        if (d->config.kc.corners[i].x < minX) minX = d->config.kc.corners[i].x;
        if (d->config.kc.corners[i].x > maxX) maxX = d->config.kc.corners[i].x;
        if (d->config.kc.corners[i].y < minY) minY = d->config.kc.corners[i].y;
        if (d->config.kc.corners[i].y > maxY) maxY = d->config.kc.corners[i].y;
    }

    while (fgets(line, sizeof line, f) != NULL && frame->envelopeNum < MAX_CIRCLES) {
        const char *s = line;
        float cam, x, y, r = 0;
        Circle *c;
        while (*s == ' ' || *s == '\t')
            s++;
        if (*s == '#')
            continue;
        if (!readNumber(&s, &cam) || !readNumber(&s, &x) || !readNumber(&s, &y))
            continue;
        if (!readNumber(&s, &r))
            r = 0;
        if (cam != (float)d->camera)
            continue;
        if (d->config.kc.effective && maxX > minX && maxY > minY) {
            x = (x - minX) / (maxX - minX);
            y = (y - minY) / (maxY - minY);
        }
        c = &frame->envelope[frame->envelopeNum];
        c->x = x;
        c->y = y;
        c->r = r;
        c->idx = frame->envelopeNum++;
    }
    fclose(f);
}

int GetOcclusionResults(OcclusionResult *result, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    if (rc != SUCCESS)
        return rc;
    if (!isCamera(d))
        return INVALID_CALLING;
    if (result == NULL)
        return INVALID_PARAMETER;
    if (d->running)
        readTouches(d, result);
    else
        memset(result, 0, sizeof *result);
    return SUCCESS;
}

int GetOcclusionBufferedResults(BufferedOcclusionResult *result, unsigned int pIP)
{
    Detector *d;
    int rc = lookup(pIP, &d);
    if (rc != SUCCESS)
        return rc;
    if (!isCamera(d))
        return INVALID_CALLING;
    if (result == NULL)
        return INVALID_PARAMETER;
    memset(result, 0, sizeof *result);
    if (d->running) {
        result->frameNum = 1;
        readTouches(d, &result->oclusionResult[0]);
    }
    return SUCCESS;
}

/* ---- keystone detection ---- */

int DetectKC(const void *src, int width, int height, int pixelDataLength, KeystoneCorrection *kc, float thre)
{
    if (!libInited)
        return NOT_INITIALIZED;
    if (src == NULL || kc == NULL || width <= 0 || height <= 0
        || pixelDataLength < 1 || pixelDataLength > 4 || !(thre >= 0 && thre <= 1))
        return INVALID_PARAMETER;
    kc->effective = 0; /* no projected area in view */
    return OPERATION_ERROR;
}

/* ---- Kinect colour blocks ---- */

int KinectBlockDetection(unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_KINECT, &d);
    if (rc != SUCCESS)
        return rc;
    d->running = 1;
    return SUCCESS;
}

int GetColorBlockResults(ColorBlockResult *result, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_KINECT, &d), i;
    if (rc != SUCCESS)
        return rc;
    if (result == NULL)
        return INVALID_PARAMETER;
    memset(result, 0, sizeof *result);
    for (i = 0; i < COLOR_BLOCK_NUM; i++)
        result->item[i].status = -1; /* unused slot */
    return SUCCESS;
}

int GetColorCalibrationPosition(ColorCalibPos *pCalibPos, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_KINECT, &d);
    if (rc != SUCCESS)
        return rc;
    if (pCalibPos == NULL)
        return INVALID_PARAMETER;
    memset(pCalibPos, 0, sizeof *pCalibPos);
    return SUCCESS;
}

int DoColorCalibration(int colorType, unsigned int pIP)
{
    Detector *d;
    int rc = lookupKind(pIP, SRC_KINECT, &d);
    if (rc != SUCCESS)
        return rc;
    if (colorType < 0 || colorType > 6) /* RED .. BLACK */
        return INVALID_PARAMETER;
    if (!d->running)
        return INVALID_CALLING;
    return OPERATION_ERROR; /* no colour block in view to calibrate on */
}
