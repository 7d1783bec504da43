/* UTF-16 strings (as marshalled for LPWStr) for the native stand-ins that take them. */
#ifndef UTF16_H
#define UTF16_H
#include <stdint.h>
#include <stdlib.h>

/* UTF-16 to a new UTF-8 string (free it); NULL reads as the empty string. */
static char *utf16_to_utf8(const uint16_t *w)
{
	size_t n = 0, i, o = 0;
	char *s;
	while (w != NULL && w[n]) n++;
	s = malloc(n * 4 + 1);
	if (!s) return NULL;
	for (i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c <= 0xDBFF && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] <= 0xDFFF) {
			c = 0x10000 + ((c - 0xD800) << 10) + (w[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80) s[o++] = (char)c;
		else if (c < 0x800) { s[o++] = (char)(0xC0 | (c >> 6)); s[o++] = (char)(0x80 | (c & 0x3F)); }
		else if (c < 0x10000) { s[o++] = (char)(0xE0 | (c >> 12)); s[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); s[o++] = (char)(0x80 | (c & 0x3F)); }
		else { s[o++] = (char)(0xF0 | (c >> 18)); s[o++] = (char)(0x80 | ((c >> 12) & 0x3F)); s[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); s[o++] = (char)(0x80 | (c & 0x3F)); }
	}
	s[o] = 0;
	return s;
}

#endif
