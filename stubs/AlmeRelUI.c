/* Stand-in for AlmeRelUI.dll, the dialog boxes, on the terminal: each prints its message on stdout
   and reads the answer as a line on stdin. End of input means the user cancelled. */
#include <stdio.h>
#include <strings.h>
#include <termios.h>
#include <unistd.h>
#include "utf16.h"

/* The answer without its line end, or NULL at end of input; echo is off while hide is set and
   stdin is a terminal. */
static char *read_answer(const char *prompt, int hide)
{
	struct termios shown, hidden;
	int quiet = hide && isatty(0) && tcgetattr(0, &shown) == 0;
	char *line = NULL;
	size_t capacity = 0;

	printf("%s: ", prompt);
	fflush(stdout);
	if (quiet) {
		hidden = shown;
		hidden.c_lflag &= ~ECHO;
		tcsetattr(0, TCSANOW, &hidden);
	}
	ssize_t read = getline(&line, &capacity, stdin);
	if (quiet) {
		tcsetattr(0, TCSANOW, &shown);
		putchar('\n');
	}
	if (read < 0) {
		free(line);
		return NULL;
	}
	line[strcspn(line, "\r\n")] = 0;
	return line;
}

static uint16_t *input_box(const uint16_t *message, int length, int hide, int digits_only)
{
	char *prompt = to_utf8(message), *line;
	while ((line = read_answer(prompt, hide)) != NULL &&
		digits_only && line[strspn(line, "0123456789")] != 0)
		free(line);
	free(prompt);
	if (line == NULL)
		return NULL;
	uint16_t *answer = to_utf16(line);
	free(line);
	if (utf16_length(answer) > (size_t)length)
		answer[length] = 0;
	return answer;
}

uint16_t *showDigitInputBoxDialog(int x, int y, const uint16_t *message, int length, int hide)
{
	return input_box(message, length, hide, 1);
}

uint16_t *showAlphaInputBoxDialog(int x, int y, const uint16_t *message, int length, int hide)
{
	return input_box(message, length, hide, 0);
}

uint16_t *showMessageBoxDialog(int x, int y, const uint16_t *message)
{
	char *text = to_utf8(message);
	printf("%s\n", text);
	fflush(stdout);
	free(text);
	return NULL;
}

int showYesNoMessageBoxDialog(int x, int y, const uint16_t *message, const uint16_t *yes_text,
	const uint16_t *no_text)
{
	char *text = to_utf8(message), *yes = to_utf8(yes_text), *no = to_utf8(no_text);
	char *prompt = malloc(strlen(text) + strlen(yes) + strlen(no) + 5);
	sprintf(prompt, "%s (%s/%s)", text, yes, no);
	char *answer = read_answer(prompt, 0);
	int confirmed = answer != NULL && strcasecmp(answer, yes) == 0;
	free(text);
	free(yes);
	free(no);
	free(prompt);
	free(answer);
	return confirmed;
}
