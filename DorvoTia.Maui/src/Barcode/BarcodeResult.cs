/*
 * Immutable record for one decoded barcode; every member except Format may be null, and Metadata
 * is read-only.
 */
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace DorvoTia.Maui.Barcode
{
	public record BarcodeResult
	{
		public byte[]? Raw { get; init; }

		public string? Value { get; init; }

		public BarcodeFormat Format { get; init; }

		public IReadOnlyDictionary<MetadataType,object>? Metadata { get; init; }

		public PointF[]? PointsOfInterest { get; init; }
	}
}
