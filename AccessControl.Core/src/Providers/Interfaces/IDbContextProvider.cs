/*
 * Gets or creates an AppDbContext, controls its transactions and offers a Lock that returns a
 * disposable object.
 */
using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore.Storage;


namespace AccessControl.Core.Providers.Interfaces;

public interface IDbContextProvider : IDisposable
{
    AppDbContext GetOrCreateDbContext();
    IDbContextTransaction TryBeginTransaction();
    void CommitTransaction();
    void RollbackTransaction();
    DisposeObject Lock();
}
