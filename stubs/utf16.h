/* Shared by the stand-ins: the UTF-16 strings that Mono passes for CharSet.Unicode, to and from
   UTF-8, through iconv. Each result is malloc'd. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static size_t utf16_length(const uint16_t *text)
{
	size_t length = 0;
	while (text[length])
		length++;
	return length;
}

static char *convert(const char *to, const char *from, const char *in, size_t in_left)
{
	size_t out_left = in_left * 2 + 1;
	char *out = calloc(out_left + 2, 1), *next = out;
	iconv_t cd = iconv_open(to, from);
	iconv(cd, (char **)&in, &in_left, &next, &out_left);
	iconv_close(cd);
	return out;
}

static char *to_utf8(const uint16_t *text)
{
	return convert("UTF-8", "UTF-16LE", (const char *)text, utf16_length(text) * 2);
}

static uint16_t *to_utf16(const char *text)
{
	return (uint16_t *)convert("UTF-16LE", "UTF-8", text, strlen(text));
}
