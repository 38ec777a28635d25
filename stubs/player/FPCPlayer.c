/*
 * Stand-in for the native movie player that FlashPlayerControl drives (a host and renderer that
 * can't be had here). It plays nothing: for each window handle it keeps what it was told, answers
 * Native's matching getters from that, and prints one line for each call with its values.
 * It exports only the entry points that the control and the tests call.
 * Built by FlashPlayerControlLibrary's project into libFPCPlayer.so.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The class of the player's windows: FlashPlayerControl.WindowClassName names the same. */
#define WINDOW_CLASS "FlashPlayerControl"
/* This stand-in's own version, 1.0, packed as major << 16 | minor. */
#define VERSION 0x00010000u
#define LEVELS 16
#define E_INVALIDARG ((int)0x80070057)

typedef uint16_t wchar16;

struct window {
	intptr_t hwnd;
	short playing, loop, menu, deviceFont, embedMovie;
	int frame, zoom, zoomRect[4], pan[3];
	int quality, scaleMode, alignMode, backgroundColor;
	wchar16 *movie;
	wchar16 *levels[LEVELS];
	struct window *next;
};

static struct window *windows;
static int audioEnabled = 1;

/* The record of a window, made the first time the player hears of it. */
static struct window *find(void *hwnd)
{
	struct window *w;
	for (w = windows; w; w = w->next)
		if (w->hwnd == (intptr_t)hwnd)
			return w;
	w = calloc(1, sizeof *w);
	w->hwnd = (intptr_t)hwnd;
	w->next = windows;
	windows = w;
	return w;
}

static size_t length16(const wchar16 *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

static wchar16 *copy16(const wchar16 *s)
{
	size_t n = length16(s);
	wchar16 *c = malloc((n + 1) * sizeof *c);
	memcpy(c, s, n * sizeof *c);
	c[n] = 0;
	return c;
}

/* UTF-16 to UTF-8, for printing; characters beyond the BMP come out as '?'. */
static const char *utf8(const wchar16 *s)
{
	static char out[4096];
	size_t o = 0;
	for (; s && *s && o < sizeof out - 4; s++) {
		unsigned c = *s;
		if (c < 0x80)
			out[o++] = (char)c;
		else if (c < 0x800) {
			out[o++] = (char)(0xC0 | c >> 6);
			out[o++] = (char)(0x80 | (c & 0x3F));
		} else if (c >= 0xD800 && c < 0xE000)
			out[o++] = '?';
		else {
			out[o++] = (char)(0xE0 | c >> 12);
			out[o++] = (char)(0x80 | (c >> 6 & 0x3F));
			out[o++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[o] = 0;
	return out;
}

/* Answers a string getter: *size is the buffer's size in characters on the way in, and the
 * string's length on the way out. What doesn't fit is cut, and E_INVALIDARG returned. */
static int answer(const wchar16 *value, wchar16 *buffer, uint32_t *size)
{
	size_t n = length16(value);
	uint32_t capacity = *size;
	*size = (uint32_t)n;
	if (!buffer)
		return 0;
	if (capacity == 0)
		return E_INVALIDARG;
	if (n >= capacity) {
		memcpy(buffer, value, (capacity - 1) * sizeof *buffer);
		buffer[capacity - 1] = 0;
		return E_INVALIDARG;
	}
	memcpy(buffer, value, n * sizeof *buffer);
	buffer[n] = 0;
	return 0;
}

#define SAY(...) (printf("player: " __VA_ARGS__), putchar('\n'), fflush(stdout))

int RegisterFlashWindowClass(void)
{
	SAY("RegisterFlashWindowClass %s", WINDOW_CLASS);
	return 1;
}

uint32_t GetInstalledFlashVersion(void)
{
	SAY("GetInstalledFlashVersion 0x%08x", VERSION);
	return VERSION;
}

uint32_t GetUsingFlashVersion(void)
{
	SAY("GetUsingFlashVersion 0x%08x", VERSION);
	return VERSION;
}

void FPCSetAudioEnabled(int enable)
{
	SAY("FPCSetAudioEnabled %d", enable);
	audioEnabled = enable;
}

int FPCGetAudioEnabled(void)
{
	SAY("FPCGetAudioEnabled %d", audioEnabled);
	return audioEnabled;
}

int FPC_SetZoomRect(void *hwnd, int left, int top, int right, int bottom)
{
	struct window *w = find(hwnd);
	SAY("FPC_SetZoomRect %p %d %d %d %d", hwnd, left, top, right, bottom);
	w->zoomRect[0] = left;
	w->zoomRect[1] = top;
	w->zoomRect[2] = right;
	w->zoomRect[3] = bottom;
	return 0;
}

int FPC_Zoom(void *hwnd, int factor)
{
	SAY("FPC_Zoom %p %d", hwnd, factor);
	find(hwnd)->zoom = factor;
	return 0;
}

int FPC_Pan(void *hwnd, int x, int y, int mode)
{
	struct window *w = find(hwnd);
	SAY("FPC_Pan %p %d %d %d", hwnd, x, y, mode);
	w->pan[0] = x;
	w->pan[1] = y;
	w->pan[2] = mode;
	return 0;
}

int FPC_Play(void *hwnd)
{
	SAY("FPC_Play %p", hwnd);
	find(hwnd)->playing = 1;
	return 0;
}

int FPC_Stop(void *hwnd)
{
	SAY("FPC_Stop %p", hwnd);
	find(hwnd)->playing = 0;
	return 0;
}

int FPC_StopPlay(void *hwnd)
{
	SAY("FPC_StopPlay %p", hwnd);
	find(hwnd)->playing = 0;
	return 0;
}

int FPC_Back(void *hwnd)
{
	struct window *w = find(hwnd);
	SAY("FPC_Back %p", hwnd);
	w->playing = 0;
	if (w->frame > 0)
		w->frame--;
	return 0;
}

int FPC_Forward(void *hwnd)
{
	struct window *w = find(hwnd);
	SAY("FPC_Forward %p", hwnd);
	w->playing = 0;
	w->frame++;
	return 0;
}

int FPC_Rewind(void *hwnd)
{
	struct window *w = find(hwnd);
	SAY("FPC_Rewind %p", hwnd);
	w->playing = 0;
	w->frame = 0;
	return 0;
}

int FPC_GotoFrame(void *hwnd, int frame)
{
	SAY("FPC_GotoFrame %p %d", hwnd, frame);
	find(hwnd)->frame = frame;
	return 0;
}

int FPC_PutFrameNum(void *hwnd, int frame)
{
	SAY("FPC_PutFrameNum %p %d", hwnd, frame);
	find(hwnd)->frame = frame;
	return 0;
}

int FPC_IsPlaying(void *hwnd, short *playing)
{
	*playing = find(hwnd)->playing;
	SAY("FPC_IsPlaying %p %d", hwnd, *playing);
	return 0;
}

int FPC_PutPlaying(void *hwnd, short playing)
{
	SAY("FPC_PutPlaying %p %d", hwnd, playing);
	find(hwnd)->playing = playing;
	return 0;
}

#define PUT(name, type, field) \
	int name(void *hwnd, type value) \
	{ \
		SAY(#name " %p %d", hwnd, (int)value); \
		find(hwnd)->field = value; \
		return 0; \
	}

PUT(FPC_PutQuality, int, quality)
PUT(FPC_PutScaleMode, int, scaleMode)
PUT(FPC_PutAlignMode, int, alignMode)
PUT(FPC_PutBackgroundColor, int, backgroundColor)
PUT(FPC_PutLoop, short, loop)
PUT(FPC_PutMenu, short, menu)
PUT(FPC_PutDeviceFont, short, deviceFont)
PUT(FPC_PutEmbedMovie, short, embedMovie)

int FPC_GetQuality(void *hwnd, int *quality)
{
	*quality = find(hwnd)->quality;
	SAY("FPC_GetQuality %p %d", hwnd, *quality);
	return 0;
}

int FPC_PutMovieW(void *hwnd, const wchar16 *path)
{
	struct window *w = find(hwnd);
	SAY("FPC_PutMovieW %p %s", hwnd, utf8(path));
	free(w->movie);
	w->movie = copy16(path);
	return 0;
}

int FPC_GetMovieW(void *hwnd, wchar16 *buffer, uint32_t *size)
{
	struct window *w = find(hwnd);
	SAY("FPC_GetMovieW %p %s", hwnd, utf8(w->movie));
	return answer(w->movie, buffer, size);
}

int FPC_LoadMovieW(void *hwnd, int layer, const wchar16 *path)
{
	struct window *w = find(hwnd);
	SAY("FPC_LoadMovieW %p %d %s", hwnd, layer, utf8(path));
	if (layer < 0 || layer >= LEVELS)
		return E_INVALIDARG;
	free(w->levels[layer]);
	w->levels[layer] = copy16(path);
	return 0;
}

/* Of a target "_level<n>", the stand-in keeps only the movie loaded into that layer: that is
 * what it answers, whatever the property. */
int FPC_TGetPropertyW(void *hwnd, const wchar16 *target, int property, wchar16 *buffer, uint32_t *size)
{
	struct window *w = find(hwnd);
	const char *name = utf8(target);
	int layer = strncmp(name, "_level", 6) ? -1 : atoi(name + 6);
	SAY("FPC_TGetPropertyW %p %s %d", hwnd, name, property);
	if (layer < 0 || layer >= LEVELS)
		return E_INVALIDARG;
	return answer(w->levels[layer], buffer, size);
}
