/*
 * Reports barcode totals for scanning events by running Entity Framework Core count and sum
 * queries against one database context. Every query counts only enabled barcodes. An optional
 * event list narrows the barcodes, and a null list means all events. The optional area and
 * entrance ids narrow either the barcodes, through the ticket types allowed in, or the scans that
 * are counted.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore;
using DorvoTia.Scanning.Models;

namespace AccessControl.Core.Services
{
   public class ReportsTotalsService : IReportsTotalsService
   {
      private readonly AppDbContext _appDbContext;

      public ReportsTotalsService( AppDbContext appDbContext )
      {
         _appDbContext = appDbContext ?? throw new ArgumentNullException( nameof( appDbContext ) );
      }

      /// <summary>
      /// When an area is given, eventIds is ignored. When no area is given, entranceId is ignored
      /// too, and the result is the number of enabled barcodes in the chosen events.
      /// </summary>
      public async Task<int> GetMaximumTicketScansAllowed( long[]? eventIds, long? areaId = null, long? entranceId = null, CancellationToken cancellationToken = default )
      {
         int result = 0;

         if( areaId.HasValue )
         {
            string[] allowedTicketTypes;

            // A given entrance takes over from the area, so areaId only chooses this branch.
            if( entranceId.HasValue )
            {
               allowedTicketTypes = await _appDbContext.TicketTypes
                                                       .Where( t => t.EntranceRestrictions.Any( er => er.EntranceId == entranceId ) )
                                                       .Select( t => t.Id )
                                                       .ToArrayAsync( cancellationToken );
            }
            else
            {
               // If the area has no entrances, this array is empty, no ticket types match, and the
               // count is 0.
               long[] entranceIds = await _appDbContext.Areas
                                                   .Where( a => a.Id == areaId.Value )
                                                   .SelectMany( a => a.Entrances )
                                                   .Select( e => e.Id )
                                                   .ToArrayAsync( cancellationToken );

               // A ticket type is allowed in the area if it has a restriction on any of the area's
               // entrances.
               allowedTicketTypes = await _appDbContext.TicketTypes
                                                       .Where( t => t.EntranceRestrictions.Any( er => entranceIds.Contains( er.EntranceId ) ) )
                                                       .Select( t => t.Id )
                                                       .ToArrayAsync( cancellationToken );
            }

            result = await _appDbContext.Barcodes
                                        .Where( b => b.IsEnabled && allowedTicketTypes.Contains( b.TicketTypeId ) )
                                        .CountAsync( cancellationToken );
         }
         else
         {
            result = await _appDbContext.Barcodes
                                        .Where( b => b.IsEnabled && ( eventIds == null || eventIds.Contains( b.EventId ) ) )
                                        .CountAsync( cancellationToken );
         }

         return result;
      }
      /// <summary>
      /// Each barcode adds 1 if it has any successful pass-in scan and subtracts 1 if it has any
      /// successful pass-out scan. Both scans must match the area and entrance filters. So a
      /// barcode with two pass-ins and one pass-out adds 1 - 1 = 0, and one with only a pass-out
      /// adds -1.
      /// </summary>
      public Task<int> GetAttendance( long[]? eventIds, long? areaId = null, long? entranceId = null, CancellationToken cancellationToken = default )
         => _appDbContext.Barcodes
                         .Where( b => b.IsEnabled && ( eventIds == null || eventIds.Contains( b.EventId ) ) )
                         .Select( b => new
                         {
                            PassInCount = b.Scans.Where( s => s.ScanResultType == ScanResultType.Success.Name && s.ScanType == ScanType.PassIn.Name && ( areaId == null || s.AreaId == areaId ) && ( entranceId == null || s.EntranceId == entranceId ) ).Any() ? 1 : 0,
                            PassOutCount = b.Scans.Where( s => s.ScanResultType == ScanResultType.Success.Name && s.ScanType == ScanType.PassOut.Name && ( areaId == null || s.AreaId == areaId ) && ( entranceId == null || s.EntranceId == entranceId ) ).Any() ? 1 : 0
                         } )
                         .SumAsync( x => x.PassInCount - x.PassOutCount, cancellationToken );
      /// <summary>
      /// Counts each enabled barcode at most once if it has a successful pass-in that matches the
      /// filters. With todayOnly set, the scan's RecordedDate must fall on DateTime.Today.
      /// </summary>
      public Task<int> GetValidatedTickets( bool todayOnly, long[]? eventIds, long? areaId = null, long? entranceId = null, CancellationToken cancellationToken = default )
         => _appDbContext.Barcodes
                         .Where( b => b.IsEnabled && ( eventIds == null || eventIds.Contains( b.EventId ) ) )
                         .SumAsync( r => r.Scans.Where( s => s.ScanResultType == ScanResultType.Success.Name &&
                                                            s.ScanType == ScanType.PassIn.Name &&
                                                            ( todayOnly == false || s.RecordedDate.Date == DateTime.Today ) &&
                                                            ( areaId == null || s.AreaId == areaId ) &&
                                                            ( entranceId == null || s.EntranceId == entranceId ) ).Any() ? 1 : 0, cancellationToken );
   }
}
