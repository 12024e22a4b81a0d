/*
 * libwin32.so: stands in under Mono for the Windows DLL functions that AppSettings (001), MediaInfo Plus (002)
 * and Movied (003) call on their start and job paths; each program's App.config routes the DLL names here with
 * <dllmap>.
 *   Shlwapi.dll   ColorRGBToHLS, ColorHLSToRGB, ColorAdjustLuma: hue, luminance and saturation on 0-240.
 *   User32.dll    RegisterWindowMessage: one id per name (case-insensitive), from 0xC000 up.
 *                 FindWindow finds no window; IsIconic, ShowWindow, SetForegroundWindow, SendMessage and
 *                 PostMessage reach no window manager and do nothing (zero/FALSE, as Windows for a call that did nothing).
 *   Kernel32.dll  GetLongPathName returns the path it is given (there are no short names here);
 *                 SetDllDirectory: Mono already looks for a DLL beside the program, so it only says yes.
 *   gdi32.dll     SetPixelV draws nothing (there is no Windows device context here) and returns FALSE.
 *   winmm.dll     mciSendString: there is no MCI device, every command fails with MCIERR_INVALID_DEVICE_NAME.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>

typedef uint32_t COLORREF;
typedef uint16_t WORD;

#define HLSMAX 240
#define RGBMAX 255
#define UNDEFINED (HLSMAX * 2 / 3)   /* hue of a grey */

#define RVAL(c) ((int)((c) & 0xFF))
#define GVAL(c) ((int)(((c) >> 8) & 0xFF))
#define BVAL(c) ((int)(((c) >> 16) & 0xFF))
#define MAKERGB(r, g, b) ((COLORREF)(r) | ((COLORREF)(g) << 8) | ((COLORREF)(b) << 16))

/* ---- Shlwapi.dll ---- */

void ColorRGBToHLS(COLORREF rgb, WORD *hue, WORD *lum, WORD *sat)
{
	int r = RVAL(rgb), g = GVAL(rgb), b = BVAL(rgb);
	int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
	int min = r < g ? (r < b ? r : b) : (g < b ? g : b);
	int sum = max + min, dif = max - min, h, l, s;

	l = (sum * HLSMAX + RGBMAX) / (2 * RGBMAX);
	if (dif == 0) {
		h = UNDEFINED;
		s = 0;
	} else {
		int rd, gd, bd;
		s = l <= HLSMAX / 2 ? (dif * HLSMAX + sum / 2) / sum
			: (dif * HLSMAX + (2 * RGBMAX - sum) / 2) / (2 * RGBMAX - sum);
		rd = ((max - r) * (HLSMAX / 6) + dif / 2) / dif;
		gd = ((max - g) * (HLSMAX / 6) + dif / 2) / dif;
		bd = ((max - b) * (HLSMAX / 6) + dif / 2) / dif;
		if (r == max)
			h = bd - gd;
		else if (g == max)
			h = HLSMAX / 3 + rd - bd;
		else
			h = 2 * HLSMAX / 3 + gd - rd;
		if (h < 0)
			h += HLSMAX;
		if (h > HLSMAX)
			h -= HLSMAX;
	}
	*hue = (WORD)h;
	*lum = (WORD)l;
	*sat = (WORD)s;
}

static int HueToRGB(int n1, int n2, int hue)
{
	if (hue < 0)
		hue += HLSMAX;
	if (hue > HLSMAX)
		hue -= HLSMAX;
	if (hue < HLSMAX / 6)
		return n1 + ((n2 - n1) * hue + HLSMAX / 12) / (HLSMAX / 6);
	if (hue < HLSMAX / 2)
		return n2;
	if (hue < HLSMAX * 2 / 3)
		return n1 + ((n2 - n1) * (HLSMAX * 2 / 3 - hue) + HLSMAX / 12) / (HLSMAX / 6);
	return n1;
}

COLORREF ColorHLSToRGB(WORD hue, WORD lum, WORD sat)
{
	int h = hue, l = lum, s = sat, m1, m2;

	if (s == 0) {
		int v = l * RGBMAX / HLSMAX;
		return MAKERGB(v, v, v);
	}
	m2 = l <= HLSMAX / 2 ? (l * (HLSMAX + s) + HLSMAX / 2) / HLSMAX : l + s - (l * s + HLSMAX / 2) / HLSMAX;
	m1 = 2 * l - m2;
	return MAKERGB((HueToRGB(m1, m2, h + HLSMAX / 3) * RGBMAX + HLSMAX / 2) / HLSMAX,
		(HueToRGB(m1, m2, h) * RGBMAX + HLSMAX / 2) / HLSMAX,
		(HueToRGB(m1, m2, h - HLSMAX / 3) * RGBMAX + HLSMAX / 2) / HLSMAX);
}

/* n is in tenths of a percent. Scaled: a rise takes that share of the room left above the luminance, a fall that
   share of the luminance; unscaled: that share of the whole range is added. */
COLORREF ColorAdjustLuma(COLORREF rgb, int n, int scale)
{
	WORD h, l, s;
	int lum;

	if (n == 0)
		return rgb;
	ColorRGBToHLS(rgb, &h, &l, &s);
	lum = l;
	if (!scale)
		lum += n * HLSMAX / 1000;
	else if (n > 0)
		lum += (HLSMAX - lum) * n / 1000;
	else
		lum += lum * n / 1000;
	lum = lum < 0 ? 0 : lum > HLSMAX ? HLSMAX : lum;
	return ColorHLSToRGB(h, (WORD)lum, s);
}

/* ---- User32.dll ---- */

#define MAXMESSAGES 0x4000

static char *messages[MAXMESSAGES];
static int messageCount;
static pthread_mutex_t messageLock = PTHREAD_MUTEX_INITIALIZER;

unsigned int RegisterWindowMessage(const char *name)
{
	unsigned int id = 0;
	int i;

	if (name == NULL || *name == 0)
		return 0;
	pthread_mutex_lock(&messageLock);
	for (i = 0; i < messageCount && strcasecmp(messages[i], name) != 0; i++)
		;
	if (i < messageCount || (i < MAXMESSAGES && (messages[i] = strdup(name)) != NULL && ++messageCount))
		id = 0xC000 + i;
	pthread_mutex_unlock(&messageLock);
	return id;
}

void *FindWindow(const char *className, const char *caption) { return NULL; }
int IsIconic(void *hWnd) { return 0; }
int ShowWindow(void *hWnd, int cmdShow) { return 0; }
int SetForegroundWindow(void *hWnd) { return 0; }
intptr_t SendMessage(void *hWnd, int message, intptr_t wParam, intptr_t lParam) { return 0; }
int PostMessage(void *hWnd, int message, intptr_t wParam, intptr_t lParam) { return 0; }

/* ---- Kernel32.dll ---- */

/* Length without the terminating zero, or the buffer size needed (with it) when the buffer is too small. */
uint32_t GetLongPathName(const char *path, char *longPath, uint32_t size)
{
	size_t length;

	if (path == NULL)
		return 0;
	length = strlen(path);
	if (longPath == NULL || length >= size)
		return (uint32_t)length + 1;
	memmove(longPath, path, length + 1);
	return (uint32_t)length;
}

int SetDllDirectory(const char *path) { return 1; }

/* ---- gdi32.dll ---- */

int SetPixelV(void *hDC, int x, int y, COLORREF color) { return 0; }

/* ---- winmm.dll ---- */

#define MCIERR_INVALID_DEVICE_NAME 263

uint32_t mciSendString(const char *command, char *result, unsigned int size, void *hWnd)
{
	return MCIERR_INVALID_DEVICE_NAME;
}
