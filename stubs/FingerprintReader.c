/* Stand-in for the fingerprint reader's library, a device: the finger on the reader is an image
   file whose path it asks for on stdout and reads as a line on stdin. */
#include <stdio.h>
#include <string.h>

/* The image's size in bytes, or 0 when no finger is on the reader (empty line or end of input). */
int capture_image(unsigned char *image, int max_size)
{
	char path[4096];
	int size = 0;

	printf("File dell'immagine dell'impronta sul lettore: ");
	fflush(stdout);
	if (fgets(path, sizeof path, stdin) == NULL)
		return 0;
	path[strcspn(path, "\r\n")] = 0;
	FILE *file = path[0] ? fopen(path, "rb") : NULL;
	if (file != NULL) {
		size = fread(image, 1, max_size, file);
		fclose(file);
	}
	return size;
}

/* The share of non-zero bytes, in percent. */
int get_image_quality(const unsigned char *image, int size)
{
	int non_zero = 0;
	for (int i = 0; i < size; i++)
		non_zero += image[i] != 0;
	return size > 0 ? non_zero * 100 / size : 0;
}

/* Same length, and at least 10 x security_level percent of the bytes equal. */
int match_images(const unsigned char *image1, int size1, const unsigned char *image2, int size2,
	int security_level)
{
	int equal = 0;
	if (size1 != size2)
		return 0;
	for (int i = 0; i < size1; i++)
		equal += image1[i] == image2[i];
	return equal * 100LL >= 10LL * security_level * size1;
}
