/*
 * Bitonal images in the stand-in workers' own self-describing packed form (see worker.h): "FDT1",
 * width and height (int32), horizontal and vertical resolution (float), then the packed rows (top
 * row first, most significant bit leftmost, 1 for black) deflated by zlib. Base64 carries it in
 * text.
 */
#ifndef STUBS_PACKED_H
#define STUBS_PACKED_H

#include <stddef.h>
#include <stdint.h>
#include <leptonica/allheaders.h>

#define PACKED_OK 0
#define PACKED_NO_MEMORY 1
#define PACKED_BAD_DATA 2

/* Packs a 1 bpp PIX into malloc'd memory. */
int pix_pack(PIX *pix, float xres, float yres, uint8_t **data, size_t *length);
/* The 1 bpp PIX held in packed data, and its resolution. */
int pix_unpack(const uint8_t *data, size_t length, PIX **pix, float *xres, float *yres);

/* Base64 text of data, and data of base64 text (NULL where it is not base64); malloc'd. */
char *base64_encode(const uint8_t *data, size_t length);
uint8_t *base64_decode(const char *text, size_t *length);

#endif
