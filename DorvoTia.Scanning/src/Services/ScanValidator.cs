/*
 * Decides whether a scan is accepted and reports the barcode's attendance and limits.
 * ValidateAsync runs its checks in order and returns the first failure: unknown barcode, cancelled
 * barcode, disallowed ticket type, pass-out not permitted, then the scan limit or a prior
 * pass-out. Limits come from GetMaxScans, which adds accrued reset-option scans to the barcode's
 * base limit; attendance is successful pass-ins minus pass-outs.
 */
using DorvoTia.Scanning.Extensions;
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace DorvoTia.Scanning.Services
{

	/// <summary>
	/// Outcome of ValidateAsync; ScanState stays null on the early rejections.
	/// </summary>
	public class ScanValidationResult
	{
		public ScanResultType ResultType { get; set; }
		public BarcodeScanState ScanState { get; set; }
	}

	/// <summary>
	/// CurrentAttendance is pass-ins minus pass-outs; MaximumScansAllowed is BaseMaxScans plus
	/// accrued reset-option scans.
	/// </summary>
	public class BarcodeScanState
	{
		public int CurrentAttendance { get; set; }
		public int MaximumScansAllowed { get; set; }
		public int BaseMaxScans { get; set; }
		public IResetOption? ResetOptionApplied { get; set; }
	}

	public class ScanValidator : IScanValidator
	{
		private readonly IScanningStateProvider _scanningStateProvider;

		public ScanValidator(IScanningStateProvider scanningStateProvider)
		{
			_scanningStateProvider = scanningStateProvider ?? throw new ArgumentNullException(nameof(scanningStateProvider));
		}

		public BarcodeScanState GetState(IBarcode barcode, ICollection<IScan> scans, IResetOption? resetOption)
		{
			// A null barcode yields a default state that allows one scan.
			if (barcode == null)
			{
				return new BarcodeScanState()
				{
					BaseMaxScans = 1,
					CurrentAttendance = 0,
					MaximumScansAllowed = 1,
					ResetOptionApplied = null
				};
			}

			var (baseMaxScans, maxScans) = GetMaxScans(barcode, resetOption);

			var barcodePassIn = barcode.GetSuccessfulPassInCount(scans);
			var barcodePassOut = barcode.GetSuccessfulPassOutCount(scans);

			// Example: 3 successful pass-ins and 1 pass-out give an attendance of 2.
			var currentAttendance = barcodePassIn - barcodePassOut;

			var scanState = new BarcodeScanState()
			{
				BaseMaxScans = baseMaxScans,
				CurrentAttendance = currentAttendance,
				MaximumScansAllowed = maxScans,
				ResetOptionApplied = resetOption
			};

			return scanState;
		}

		public async Task<BarcodeScanState> GetStateAsync(IBarcode barcode, ICollection<IScan> scans, long eventId, CancellationToken cancellationToken = default)
		{
			if (barcode == null)
			{
				return new BarcodeScanState()
				{
					BaseMaxScans = 1,
					CurrentAttendance = 0,
					MaximumScansAllowed = 1,
					ResetOptionApplied = null
				};
			}

			// Fetches the reset option for this barcode and event from the provider instead of
			// taking it as an argument.
			var (_, resetOptions, baseMaxScans, maxScans) = await GetMaxScans(barcode, eventId, cancellationToken);

			var barcodePassIn = barcode.GetSuccessfulPassInCount(scans);
			var barcodePassOut = barcode.GetSuccessfulPassOutCount(scans);

			var currentAttendance = barcodePassIn - barcodePassOut;

			var scanState = new BarcodeScanState()
			{
				BaseMaxScans = baseMaxScans,
				CurrentAttendance = currentAttendance,
				MaximumScansAllowed = maxScans,
				ResetOptionApplied = resetOptions
			};

			return scanState;
		}

		public async Task<ScanValidationResult> ValidateAsync(ScanType scanMode, string barcode, long eventId, long? areaId, long? entranceId, CancellationToken cancellationToken = default)
		{
			var barcodeItem = await _scanningStateProvider.GetBarcodeAsync(barcode, eventId, cancellationToken);

			if (barcodeItem == null)
			{
				return new ScanValidationResult()
				{
					ResultType = ScanResultType.UnknownBarcode,
				};
			}

			if (!barcodeItem.IsEnabled || !barcodeItem.IsValid)
			{
				return new ScanValidationResult()
				{
					ResultType = ScanResultType.Cancelled,
				};
			}

			var allowedTicketTypes = await _scanningStateProvider.GetAllowedTicketTypesAsync(eventId, areaId, entranceId, cancellationToken);

			// A null list means no restriction; otherwise the ticket type must appear in it, and
			// the result names the area when an area id was given.
			if (allowedTicketTypes != null && !allowedTicketTypes.Contains(barcodeItem.TicketTypeId))
			{
				return new ScanValidationResult()
				{
					ResultType = (areaId != null) ? ScanResultType.AreaDisallowedPriceType : ScanResultType.DeviceDisallowedPriceType,
				};
			}

			var @event = await _scanningStateProvider.GetEventAsync(eventId, cancellationToken);
			var area = default(IArea);
			var ticketType = await _scanningStateProvider.GetTicketTypeAsync(barcodeItem.TicketTypeId, cancellationToken);

			// Pass-out needs the event to allow it; a missing area or ticket type does not block
			// it.
			var passoutEnabled = (@event?.PassOutEnabled ?? false) &&
				(area?.IsPassout ?? true) &&
				(ticketType?.PassOutEnabled ?? true);

			// ScanType does not overload ==, so these comparisons match by reference and callers
			// must pass the static ScanType instances.
			if (passoutEnabled == false && scanMode == ScanType.PassOut)
			{
				return new ScanValidationResult()
				{
					ResultType = ScanResultType.CannotPassout,
				};
			}

			var (resetType, resetOptions, baseMaxScans, maxScans) = await GetMaxScans(barcodeItem, eventId, cancellationToken);

			var maxScansSource = (resetType == ResetOptionType.Area) ? ScanResultType.AreaScanLimitReached : ScanResultType.BarcodeScanLimitReached;

			var scans = await _scanningStateProvider.GetScansAsync(barcode, eventId, areaId, cancellationToken);

			var barcodePassIn = barcodeItem.GetSuccessfulPassInCount(scans);

			// CurrentAttendance is set provisionally here and replaced at the end.
			var validationResult = new ScanValidationResult()
			{
				ScanState = new BarcodeScanState()
				{
					MaximumScansAllowed = maxScans,
					BaseMaxScans = baseMaxScans,
					ResetOptionApplied = resetOptions,
					CurrentAttendance = barcodePassIn
				}
			};

			var barcodePassOut = barcodeItem.GetSuccessfulPassOutCount(scans);
			var currentAttendance = barcodePassIn - barcodePassOut;
			// Example: 2 pass-ins and 1 pass-out give an attendance of 1, so a pass-in makes it 2
			// and a pass-out makes it 0.
			var newAttendance = (scanMode == ScanType.PassOut) ? currentAttendance - 1 : currentAttendance + 1;

			if (scanMode == ScanType.PassIn)
			{
				// With pass-out and re-entry allowed, the limit caps how many are inside at once;
				// otherwise it caps total successful pass-ins, so with maxScans 2 and two prior
				// pass-ins a third fails regardless of pass-outs.
				if (passoutEnabled && (ticketType?.ReentryEnabled ?? true))
				{
					validationResult.ResultType = (newAttendance <= maxScans) ? ScanResultType.Success : maxScansSource;
				}
				else
				{
					validationResult.ResultType = (barcodePassIn < maxScans) ? ScanResultType.Success : maxScansSource;
				}
			}
			else if (scanMode == ScanType.PassOut)
			{
				// A pass-out is refused only when attendance would drop below zero.
				validationResult.ResultType = (newAttendance < 0) ? ScanResultType.AlreadyPassedOut : ScanResultType.Success;
			}

			// Reports the attendance after the scan only when it succeeded; a scan type other than
			// PassIn or PassOut leaves ResultType null and the attendance unchanged.
			validationResult.ScanState.CurrentAttendance = (validationResult.ResultType == ScanResultType.Success) ? newAttendance : currentAttendance;

			return validationResult;
		}

		/// <summary>
		/// The base limit defaults to 1 when the barcode has none, and accrued scans, which may be
		/// negative, are added; for example, base 2 with 6 accrued gives 8.
		/// </summary>
		private static (int baseMaxScans, int maxScans) GetMaxScans(IBarcode barcode, IResetOption? resetOption)
		{
			var baseMaxScans = barcode.MaxScans ?? 1;
			var calculatedMaxScans = resetOption?.CalculateAccruedMaxScans() ?? 0;

			var maxScans = baseMaxScans + calculatedMaxScans;
			return (baseMaxScans, maxScans);
		}

		/// <summary>
		/// Same rule as the synchronous overload, but it fetches the reset option and reports
		/// whether one was found as a ResetOptionType.
		/// </summary>
		private async Task<(ResetOptionType resetType, IResetOption? resetOptions, int baseMaxScans, int maxScans)> GetMaxScans(IBarcode barcode, long eventId, CancellationToken cancellationToken)
		{
			var baseMaxScans = barcode.MaxScans;
			var resetType = ResetOptionType.Barcode;
			var resetOptions = await _scanningStateProvider.GetBarcodeResetOptionAsync(barcode.Code, eventId, cancellationToken);

			if (resetOptions == null)
			{
				resetType = ResetOptionType.None;
			}

			var baseMax = baseMaxScans ?? 1;

			var calculatedMaxScans = (resetOptions != null) ? resetOptions.CalculateAccruedMaxScans() : 0;

			var maxScans = baseMax + calculatedMaxScans;

			return (resetType, resetOptions, baseMax, maxScans);
		}

		/// <summary>
		/// Source of the applied limit; Area selects the area-limit result in ValidateAsync.
		/// </summary>
		private enum ResetOptionType
		{
			None,
			Area,
			Barcode,
		}
	}
}
