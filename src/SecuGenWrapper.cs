/*
 * Wraps a native fingerprint library. capture fills a 1 MiB buffer, trims it to the size the
 * library reports, and rejects an image that scores below the caller's quality minimum. match
 * compares two images at a given security level.
 */
using System;
using System.Runtime.InteropServices;

namespace AlmeRel.Authentication
{
	/// <summary>
	/// Captures and matches fingerprint images through the reader's library, FingerprintReader.dll.
	/// </summary>
	public class SecuGenWrapper
	{
		private const int MAX_IMAGE_SIZE = 1024 * 1024;

		[DllImport("FingerprintReader.dll")]
		private static extern int capture_image([Out] byte[] image, int maxSize);

		[DllImport("FingerprintReader.dll")]
		private static extern int get_image_quality(byte[] image, int size);

		[DllImport("FingerprintReader.dll")]
		private static extern bool match_images(
			byte[] image1, int size1, byte[] image2, int size2, int securityLevel);

		public byte[] capture(int minQuality)
		{
			byte[] buffer = new byte[MAX_IMAGE_SIZE];
			int size;
			try
			{
				// Only a missing library becomes a failed authentication here; any other interop
				// error propagates unchanged.
				size = capture_image(buffer, buffer.Length);
			}
			catch (DllNotFoundException)
			{
				throw new FailedAuthenticationException("Lettore di impronte non disponibile");
			}
			if (size <= 0)
				throw new FailedAuthenticationException("Nessuna impronta rilevata");

			// Trimming keeps quality scoring and later matching to the captured bytes, e.g. 300 of
			// the 1048576 in the buffer.
			byte[] image = new byte[size];
			Array.Copy(buffer, image, size);
			if (get_image_quality(image, size) < minQuality)
				throw new FailedAuthenticationException("Qualità dell'impronta insufficiente");
			return image;
		}

		public bool match(byte[] enrolled, byte[] captured, int securityLevel)
		{
			return match_images(enrolled, enrolled.Length, captured, captured.Length, securityLevel);
		}
	}
}
