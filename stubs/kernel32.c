/* Stand-in for kernel32's GetPrivateProfileString: reads an ini file as Windows does, section and
   key ignoring case, the value trimmed, the default when either is missing. */
#include <ctype.h>
#include <stdio.h>
#include <strings.h>
#include "utf16.h"

static char *trim(char *text)
{
	char *end = text + strlen(text);
	while (isspace((unsigned char)*text))
		text++;
	while (end > text && isspace((unsigned char)end[-1]))
		*--end = 0;
	return text;
}

/* Copies at most size - 1 characters and the terminator; returns how many characters it copied. */
int GetPrivateProfileString(const uint16_t *section, const uint16_t *key, const uint16_t *default_value,
	uint16_t *buffer, int size, const uint16_t *file_path)
{
	char *wanted_section = to_utf8(section), *wanted_key = to_utf8(key), *path = to_utf8(file_path);
	char line[1024], *text, *mark;
	uint16_t *value = NULL;
	int in_section = 0, copied = 0;
	FILE *file = fopen(path, "r");

	while (file != NULL && value == NULL && fgets(line, sizeof line, file) != NULL) {
		text = trim(line);
		if (*text == '[' && (mark = strchr(text, ']')) != NULL) {
			*mark = 0;
			in_section = strcasecmp(trim(text + 1), wanted_section) == 0;
		} else if (in_section && (mark = strchr(text, '=')) != NULL) {
			*mark = 0;
			if (strcasecmp(trim(text), wanted_key) == 0)
				value = to_utf16(trim(mark + 1));
		}
	}
	if (file != NULL)
		fclose(file);

	const uint16_t *result = value != NULL ? value : default_value;
	for (; copied < size - 1 && result[copied]; copied++)
		buffer[copied] = result[copied];
	buffer[copied] = 0;
	free(wanted_section);
	free(wanted_key);
	free(path);
	free(value);
	return copied;
}
