/*
 * Stores event data received as DTOs in the local database: event info, ticket types, orders,
 * barcodes with their reset options and imported orders, scans, area configurations and areas.
 * Each save method maps DTOs to entities with AutoMapper and uses the shared context from the
 * provider while holding the provider's lock, mostly through bulk insert or update. Results feed
 * later calls: SaveBarcodesAsync returns the code-to-id map that SaveBarcodeResetOptionsAsync and
 * SaveScansAsync take. SaveBarcodesAsync links barcodes only to orders already in the Orders
 * table, so orders must be saved first. InstallUnknownBarcodeScansAsync runs SaveScansAsync inside
 * an optional transaction and reports failure as a Result.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using AutoMapper;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using System.Linq.Expressions;
using Z.BulkOperations;
using ErrorResources = AccessControl.Resources.Services.Error;

namespace AccessControl.Core.Services;

public class EventInstallService : IEventInstallService
{
private readonly IDbContextProvider                _dbContextProvider;
private readonly IMapper                           _mapper;
private readonly ILogger              _logger;

public EventInstallService(IDbContextProvider dbContextProvider, IMapper mapper, ILogger<EventInstallService> logger)
{
	_dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
	_mapper            = mapper            ?? throw new ArgumentNullException(nameof(mapper));
	_logger            = logger            ?? throw new ArgumentNullException(nameof(logger));
}

/// <summary>
/// Returns Fail with a resource message instead of throwing. The finally block runs on success and
/// on failure alike.
/// </summary>
public async Task<Result> InstallUnknownBarcodeScansAsync(ICollection<ScanDto> scans, CancellationToken cancellationToken = default)
{
	_logger.LogDebug("Starting saving unknown barcode scans to database");
	try
	{
		using IDbContextTransaction? unknownBarcodeScansTran = _dbContextProvider.TryBeginTransaction();
		try
		{
			await SaveScansAsync(scans, cancellationToken: cancellationToken);

			if (unknownBarcodeScansTran != null)
			{
				await unknownBarcodeScansTran.CommitAsync(cancellationToken);
			}

			return Result.Ok();
		}
		catch (Exception)
		{
			if (unknownBarcodeScansTran != null)
			{
				// Uses CancellationToken.None so that a cancelled caller token cannot stop the
				// rollback.
				await unknownBarcodeScansTran.RollbackAsync(CancellationToken.None);
			}

			// Rethrown so the outer catch logs the exception and turns it into a failed Result.
			throw;
		}
	}
	catch (Exception e)
	{
		_logger.LogError(e, "Failed to save unknown barcode scans to database");
		return Result.Fail(new Error(ErrorResources.UnknownBarcodeScans_FailedToSave));
	}
	finally
	{
		// Clears the change tracker so that entities from this call are not left tracked in the
		// shared context.
		AppDbContext? dbContext = _dbContextProvider.GetOrCreateDbContext();
		dbContext.ChangeTracker.Clear();
		_logger.LogDebug("Finishing saving unknown barcode scans to database");
	}
}

public async Task<long> SaveEventInfoAsync(EventInfoResponseDto eventDto, CancellationToken cancellationToken = default)
{
	Event? @event = _mapper.Map<Event>(eventDto);

	using (_dbContextProvider.Lock())
	{
		AppDbContext? dbContext = _dbContextProvider.GetOrCreateDbContext();
		await dbContext.Events.AddAsync(@event, cancellationToken);
		await dbContext.SaveChangesAsync(cancellationToken);

		// Read after SaveChangesAsync, so any key set by the store is already on the entity.
		return @event.Id;
	}
}

public async Task<IEnumerable<string>> SaveTicketTypesAsync(IEnumerable<TicketTypeDto> ticketTypeDtos, CancellationToken cancellationToken = default)
{
	TicketType[]? ticketTypes = _mapper.Map<TicketType[]>(ticketTypeDtos);
	
	using (_dbContextProvider.Lock())
	{
		await _dbContextProvider.GetOrCreateDbContext().BulkInsertAsync(ticketTypes, options =>
		{
			// Keeps the Ids that come from the DTOs instead of letting the database generate them,
			// so the Ids returned below match the stored rows.
			options.InsertKeepIdentity    = true;
			// Turns off reading values back into the entities after the insert.
			options.AutoMapOutputDirection = false;
		}, cancellationToken);
	}
	
	return ticketTypes.Select(s => s.Id)
	                  .ToArray();
}

/// <summary>
/// Updates orders that already exist, matched by their OrderId, and inserts the rest.
/// </summary>
public async Task SaveOrdersAsync(long eventId, ICollection<OrderDto> dtos, CancellationToken cancellationToken = default)
{
	using (_dbContextProvider.Lock())
	{
		// An empty collection returns before any query is made.
		if (dtos.Any() == false)
		{
			return;
		}
		AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();

		// Obtaining entities to update from DB using selection by unique field in DTO
		int?[] idsToUpdate = dtos.Where(t => t.Id != null)
		                         .Select(t => t.Id)
		                         .ToArray();

		// Groups by OrderId and takes the first row, so duplicate stored OrderIds still give one
		// entry per key.
		Dictionary<int, Order> entitiesToUpdate = await dbContext.Orders.AsNoTracking()
		                                                         .Where(t => idsToUpdate
			                                                                   .Contains(t.OrderId))
		                                                         .GroupBy(s => s.OrderId)
		                                                         .ToDictionaryAsync(x => x.Key, x => x.First(), cancellationToken);

		// ToDictionary throws if two DTOs share the same Id.
		Dictionary<int, OrderDto> dtosToUpdate = dtos.Where(t => t.Id != null)
		                                             .ToDictionary(t => t.Id!.Value);

		// Map DTOs to existing DB entities
		foreach (int id in entitiesToUpdate.Keys)
		{
			Order    entity = entitiesToUpdate[id];
			// Each key here came from idsToUpdate, so the lookup always finds a DTO.
			OrderDto dto    = dtosToUpdate[id];
			// Maps onto the fetched, untracked entity so that its primary key is kept and the bulk
			// update matches the existing row.
			_mapper.Map(dto, entity);
		}

		if (entitiesToUpdate.Any())
		{
			await dbContext.BulkUpdateAsync(entitiesToUpdate.Values, options =>
			{
				options.AutoMapOutputDirection = false;
			}, cancellationToken);
		}

		// DTOs without data in DB
		IEnumerable<OrderDto> dtosForInsert = dtos.Where(t => t.Id != null)
		                                          .Where(t => !entitiesToUpdate.ContainsKey(t.Id!.Value));

		// DTOs with a null Id are neither updated nor inserted. For example, with Ids 5, 7 and
		// null, where OrderId 5 is already stored, 5 is updated, 7 is inserted and the null one is
		// dropped.
		Order[]? entities = _mapper.Map<Order[]>(dtosForInsert);

		if (entities.Any())
		{
			await dbContext.BulkInsertAsync(entities, options =>
			{
				options.AutoMapOutputDirection = false;
			}, cancellationToken);
		}
	}
}

public async Task SaveBarcodeResetOptionsAsync(IEnumerable<BarcodeResetOptionDto> barcodeResetOptionsDto, IDictionary<string, long> barcodeIds,
	CancellationToken cancellationToken = default)
{
	List<BarcodeResetOptions> allowDeleteOptions = new();
	foreach (BarcodeResetOptionDto? dto in barcodeResetOptionsDto)
	{
		BarcodeResetOptions resetOption = _mapper.Map<BarcodeResetOptions>(dto);

		// Options whose barcode is missing from the map are logged and skipped.
		if (barcodeIds.ContainsKey(dto.Barcode) == true)
		{
			resetOption.BarcodeId = barcodeIds[dto.Barcode];
			allowDeleteOptions.Add(resetOption);
		}
		else
		{
			_logger.LogInformation($"Failed to save reset option as barcode not found: {dto.Barcode}");
		}
	}

	using (_dbContextProvider.Lock())
	{
		// Runs even when every option was skipped and the list is empty.
		await _dbContextProvider.GetOrCreateDbContext().BulkInsertAsync(allowDeleteOptions, cancellationToken: cancellationToken);
	}
}

public async Task<IDictionary<string, long>> SaveBarcodesAsync(long eventId, IEnumerable<BarcodeDto> barcodeDtos, CancellationToken cancellationToken = default)
{
	using (_dbContextProvider.Lock())
	{
		List<Barcode>? barcodesToInsert = new List<Barcode>();

		Dictionary<string, ImportedOrder>? importedOrders = new Dictionary<string, ImportedOrder>();

		AppDbContext? dbContext = _dbContextProvider.GetOrCreateDbContext();
		
		// Maps each external OrderId to the local Order.Id over all stored orders; duplicate
		// OrderIds resolve to the first row.
		Dictionary<int, int> orderIds = await dbContext.Orders
		                                         .AsNoTracking()
		                                         .GroupBy(s => s.OrderId)
		                                         .ToDictionaryAsync(x => x.Key, x => x.First().Id, cancellationToken);
		
		// Only the first DTO for each barcode string is kept.
		foreach (BarcodeDto? b in barcodeDtos.DistinctBy(b => b.Barcode))
		{
			Barcode? barcode = _mapper.Map<Barcode>(b);

			if (b.OrderId != null)
			{
				// A barcode whose order is not stored is skipped entirely and is not inserted.
				if (orderIds.ContainsKey(b.OrderId.Value) == false) continue;
				barcode.OrderId = orderIds[b.OrderId.Value];
			}
			else if (b.ExternalInformaton != null)
			{
				ImportedOrder importedOrder = _mapper.Map<ImportedOrder>(b.ExternalInformaton);
				// A barcode with external information and no order gets an ImportedOrder, which is
				// linked to it once its Id is known.
				importedOrders.Add(barcode.Code, importedOrder);
			}

			// Add barcode to insertion
			barcodesToInsert.Add(barcode);
		}

		// Insert new barcodes
		await dbContext.BulkInsertAsync(barcodesToInsert, options =>
		{
			options.AutoMapOutputDirection = false;
		}, cancellationToken);

		// Output mapping is off, so the generated Ids are read back by querying on event and code.
		string[]? insertedBarcodes = barcodesToInsert.Select(s => s.Code)
		                                             .ToArray();

		// Obtaining generated barcode identifiers from DB
		Dictionary<string, long>? barcodeIds = await dbContext.Barcodes.AsNoTracking()
		                                                      .Where(w => w.EventId == eventId)
		                                                      .Where(w => insertedBarcodes.Contains(w.Code) == true)
		                                                      .Select(s => new { s.Id, s.Code })
		                                                      .ToDictionaryAsync(x => x.Code, x => x.Id, cancellationToken);

		foreach (KeyValuePair<string, ImportedOrder> kvp in importedOrders)
		{
			// The indexer throws if an inserted code was not found for this eventId, for example
			// when the mapped barcode has a different EventId.
			kvp.Value.BarcodeId = barcodeIds[kvp.Key];
		}

		await dbContext.BulkInsertAsync(importedOrders.Values, options =>
		{
			// Keeps any Ids that AutoMapper set on the imported orders.
			options.InsertKeepIdentity = true;
		}, cancellationToken);

		return barcodeIds;
	}
}

public async Task SaveScansAsync(IEnumerable<ScanDto> scanDtos, IDictionary<string, long>? barcodeIds = default, CancellationToken cancellationToken = default)
{
	using (_dbContextProvider.Lock())
	{
		List<Scan>? scansToInsert = new List<Scan>();
		AppDbContext? dbContext = _dbContextProvider.GetOrCreateDbContext();
		
		// Duplicate DTOs by barcode, show code and recorded date are dropped. The outer sequence
		// is in memory, so the join runs in memory and reads every stored scan. DTO fields are
		// matched against BarcodeMatched, EventId and RecordedDate.
		foreach ((ScanDto? Dto, Scan? ExistingScan) in scanDtos.DistinctBy(d => ValueTuple.Create(d.Barcode, d.ShowCode, d.RecordedDate))
		                                                 .GroupJoin(dbContext.Scans.AsNoTracking(),
		                                                            dto => (dto.Barcode, (long?)dto.ShowCode, dto.RecordedDate),
		                                                            scan => (scan.BarcodeMatched, scan.EventId, (DateTime?)scan.RecordedDate),
		                                                            (dto, scan) => (Dto: dto, Scan: scan.FirstOrDefault()))
		        )
		{
			// Scans already stored are not inserted again.
			if (ExistingScan != null) continue;
			Scan scan = _mapper.Map<Scan>(Dto);
			scan.Synced = true;
			// The barcode link is set only when a map was passed, the DTO has a barcode and the
			// map holds that barcode.
			if (barcodeIds != default && Dto.Barcode != default &&
			    barcodeIds.TryGetValue(Dto.Barcode, out long barcodeId))
			{
				scan.BarcodeId = barcodeId;
			}

			scansToInsert.Add(scan);
		}
		
		// Loads the Ids of every area and entrance once, for the filter below.
		var areaIds = dbContext.Areas.Select(s => s.Id).Distinct().ToList();
		var entranceIds = dbContext.Entrances.Select(s => s.Id).Distinct().ToList();

		// Drops scans that refer to an unknown area or entrance. A null reference passes, so a
		// scan with no area and entrance 3 is kept only if entrance 3 exists.
		scansToInsert = scansToInsert.Where(s =>
			    (s.AreaId == default || areaIds.Contains(s.AreaId.Value)) &&
			    (s.EntranceId == default || entranceIds.Contains(s.EntranceId.Value)))
		    .ToList();

		await dbContext.BulkInsertAsync(scansToInsert, options =>
		{
			options.AutoMapOutputDirection = false;
		}, cancellationToken);
	}
}

public async Task<Result> SaveAreaConfigurationAsync(AreaConfigurationDto areaConfigurationDto, 
	CancellationToken cancellationToken = default)
{
	try
	{
		AreaConfiguration config = _mapper.Map<AreaConfiguration>(areaConfigurationDto);
		
		using (_dbContextProvider.Lock())
		{
			AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();
			await dbContext.AreaConfigurations.AddAsync(config, cancellationToken);
			await dbContext.SaveChangesAsync(cancellationToken);
		}

		return Result.Ok();
	}
	catch (Exception e)
	{
		_logger.LogError(e, "Failed to save Area configuration");
		// Returns the exception's own message, not a resource message as
		// InstallUnknownBarcodeScansAsync does.
		return Result.Fail(new Error(e.Message));
	}
}

public async Task<Result> SaveAreasAsync(long areaConfigurationId, 
	IEnumerable<AreaDto> areaDtos, CancellationToken cancellationToken = default)
{
	try
	{
		List<Area> areas = _mapper.Map<List<Area>>(areaDtos);

		using (_dbContextProvider.Lock())
		{
			AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();

			// Links every area to the given configuration before the insert.
			areas.ForEach(a => a.AreaConfigurationId = areaConfigurationId);
			
			await dbContext.BulkInsertAsync(areas, options =>
			{
				options.InsertKeepIdentity = true;
				// Also inserts the related entities reachable from each area, and keeps the Ids
				// set by mapping.
				options.IncludeGraph = true;
			}, cancellationToken);
		}

		return Result.Ok();
	}
	catch (Exception e)
	{
		_logger.LogError(e, "Failed to save Areas");
		return Result.Fail(new Error(e.Message));
	}
}
}
