/*
 * Stand-in for the Windows MediaInfo.dll that MediaInfo Plus (002_part/src/MediaInfo.cs) loads from its
 * folder. It exports the calls the program makes (MediaInfo_New, _Open, _Inform, _Close, _Delete) with
 * UTF-16 strings, as the Windows DLL does, and forwards them to Debian's libmediainfo.so.0 through its
 * UTF-8 MediaInfoA_* calls. libmediainfo is opened with RTLD_DEEPBIND so that its own MediaInfo_* calls
 * bind to itself and not to the same-named functions here.
 */
#include <dlfcn.h>
#include <iconv.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned short char16;

static void *library;
static void *(*New)(void);
static void (*Delete)(void *);
static size_t (*Open)(void *, const char *);
static void (*Close)(void *);
static const char *(*Inform)(void *, size_t);
static const char *(*Option)(void *, const char *, const char *);

/* The handle given to the program: libmediainfo's handle and the UTF-16 text of the last Inform. */
typedef struct {
	void *handle;
	char16 *text;
} Info;

static int Load(void)
{
	if (library == NULL && (library = dlopen("libmediainfo.so.0", RTLD_NOW | RTLD_LOCAL | RTLD_DEEPBIND)) != NULL) {
		New = (void *(*)(void)) dlsym(library, "MediaInfoA_New");
		Delete = (void (*)(void *)) dlsym(library, "MediaInfoA_Delete");
		Open = (size_t (*)(void *, const char *)) dlsym(library, "MediaInfoA_Open");
		Close = (void (*)(void *)) dlsym(library, "MediaInfoA_Close");
		Inform = (const char *(*)(void *, size_t)) dlsym(library, "MediaInfoA_Inform");
		Option = (const char *(*)(void *, const char *, const char *)) dlsym(library, "MediaInfoA_Option");
	}
	return New && Delete && Open && Close && Inform && Option;
}

/* Converts a zero-ended string between "UTF-8" and "UTF-16LE"; size is the width of one unit of the input. */
static void *Convert(const void *text, size_t size, const char *to, const char *from)
{
	size_t in = 0, out;
	char *data, *next, *from_text = (char *) text;
	iconv_t cd;

	while (memcmp(from_text + in, "\0\0", size) != 0)
		in += size;
	out = in * 2 + 4;
	if ((next = data = calloc(1, out)) == NULL)
		return NULL;
	if ((cd = iconv_open(to, from)) != (iconv_t) -1) {
		iconv(cd, &from_text, &in, &next, &out);
		iconv_close(cd);
	}
	return data;
}

void *MediaInfo_New(void)
{
	Info *info;
	void *handle;

	if (!Load() || (handle = New()) == NULL)
		return NULL;
	/* The Windows DLL ends its text lines with CR LF. */
	Option(handle, "LineSeparator", "\r\n");
	info = calloc(1, sizeof(Info));
	info->handle = handle;
	return info;
}

void MediaInfo_Delete(Info *info)
{
	Delete(info->handle);
	free(info->text);
	free(info);
}

size_t MediaInfo_Open(Info *info, const char16 *path)
{
	char *name = Convert(path, 2, "UTF-8", "UTF-16LE");
	size_t done = name ? Open(info->handle, name) : 0;

	free(name);
	return done;
}

void MediaInfo_Close(Info *info)
{
	Close(info->handle);
}

const char16 *MediaInfo_Inform(Info *info, size_t reserved)
{
	free(info->text);
	return info->text = Convert(Inform(info->handle, reserved), 1, "UTF-16LE", "UTF-8");
}
