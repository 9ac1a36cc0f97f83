/*
 * Stand-in for vorbisfile.dll on non-Windows systems, built as libvorbisfile.dll.so beside the exe.
 * The program's OggVorbisFile mirror has the Windows layout, which is smaller than Debian's
 * OggVorbis_File on 64-bit Linux, so libvorbisfile can't write into it directly. These functions
 * keep the real OggVorbis_File in memory of their own, with its pointer in the mirror's first
 * field (Source), and forward each call to Debian's libvorbisfile.so.3.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <vorbis/vorbisfile.h>

/* The C names differ from the exported ov_* names, which the header declares with other types. */
int stub_fopen(const char *path, OggVorbis_File **mirror) __asm__("ov_fopen");
vorbis_info *stub_info(OggVorbis_File **mirror, int link) __asm__("ov_info");
ogg_int64_t stub_pcm_total(OggVorbis_File **mirror, int link) __asm__("ov_pcm_total");
double stub_time_total(OggVorbis_File **mirror, int link) __asm__("ov_time_total");
long stub_read(OggVorbis_File **mirror, char *buffer, int length, int bigEndian, int wordSize, int sign, int *bitstream) __asm__("ov_read");
int stub_clear(OggVorbis_File **mirror) __asm__("ov_clear");

static void *library;

/* Finds a function in Debian's libvorbisfile. RTLD_DEEPBIND keeps its own internal calls
 * (ov_clear, ov_info, ...) from landing in these stubs. */
static void *find(const char *name) {
	if (!library) {
		library = dlopen("libvorbisfile.so.3", RTLD_NOW | RTLD_LOCAL | RTLD_DEEPBIND);
	}
	return dlsym(library, name);
}

#define REAL(name) ((__typeof__(name) *)find(#name))

int stub_fopen(const char *path, OggVorbis_File **mirror) {
	OggVorbis_File *file = malloc(sizeof(OggVorbis_File));
	int result = REAL(ov_fopen)(path, file);
	if (result != 0) {
		/* libvorbisfile has already cleared the state. */
		free(file);
		file = NULL;
	}
	*mirror = file;
	return result;
}

vorbis_info *stub_info(OggVorbis_File **mirror, int link) {
	return REAL(ov_info)(*mirror, link);
}

ogg_int64_t stub_pcm_total(OggVorbis_File **mirror, int link) {
	return REAL(ov_pcm_total)(*mirror, link);
}

double stub_time_total(OggVorbis_File **mirror, int link) {
	return REAL(ov_time_total)(*mirror, link);
}

long stub_read(OggVorbis_File **mirror, char *buffer, int length, int bigEndian, int wordSize, int sign, int *bitstream) {
	return REAL(ov_read)(*mirror, buffer, length, bigEndian, wordSize, sign, bitstream);
}

int stub_clear(OggVorbis_File **mirror) {
	/* ov_clear(NULL) returns 0, so closing twice is harmless. */
	int result = REAL(ov_clear)(*mirror);
	free(*mirror);
	*mirror = NULL;
	return result;
}
