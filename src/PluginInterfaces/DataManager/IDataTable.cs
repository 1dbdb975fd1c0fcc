using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;

/// <summary>
/// Represents an in-memory cache of data.
/// </summary>
public interface IDataTable : IDisposable
{
    /// <summary>
    /// The name of the <c>IDataTable</c>
    /// </summary>
    string TableName
    {
        // The table name is set once at construction through init and cannot be changed
        // afterwards.
        get;
        // Because this is init-only, renaming a table means creating a new instance.
        init;
    }

    /// <summary>
    /// The version of Database Table
    /// </summary>
    VersionInfo TableVersion
    {
        // The version is fixed at construction, like the name, so an instance describes exactly
        // one table version.
        get;
        // Callers that compare versions can rely on this value staying the same for the whole life
        // of the instance.
        init;
    }

    /// <summary>
    /// Create an IDbCommand.
    /// </summary>
    /// <param name="connection">The owning connection</param>
    /// <param name="commandText">The optional SQL</param>
    /// <returns>The new command</returns>
    IDbCommand CreateCommand(
        IDbConnection connection,
        string commandText);

    /// <summary>
    /// Create a index in table.
    /// </summary>
    /// <param name="parameters">Parameters for the index</param>
    /// <param name="ignoreThrow"><see langword="true"/> to ignore throwing errors
    /// otherwise <see langword="false"/></param>
    /// <param name="ct">An optional cancellation token</param>
    /// <remarks>
    /// Use <see cref="AddIndexAsync"/> instead.
    /// </remarks>
    [Obsolete("Use AddIndexAsync instead.")]
    Task AddUniqueIndexAsync(
        IEnumerable<IDbDataParameter> parameters,
        bool ignoreThrow,
        CancellationToken ct);

    /// <summary>
    /// Create a index in table.
    /// </summary>
    /// <param name="parameters">Parameters for the index</param>
    /// <param name="uniqueIndexBehavior">Unique index behavior option</param>
    /// <param name="ct">An optional cancellation token</param>
    Task AddIndexAsync(
        IEnumerable<IDbDataParameter> parameters,
        UniqueIndexBehavior uniqueIndexBehavior,
        CancellationToken ct);

    /// <summary>
    /// Create a record in Data Table
    /// </summary>
    /// <param name="parameters">Parameters to create a record</param>
    /// <param name="cancellationToken">To cancel the database operation</param>
    /// <returns>Returns success if created successfully.
    /// Otherwise <c>false</c></returns>
    Task<int> CreateRecordAsync(
        IEnumerable<IDbDataParameter> parameters,
        CancellationToken cancellationToken);

    /// <summary>
    /// Reads one or many records from data table.
    /// </summary>
    /// <param name="conditionParameters">Condition parameters represents
    /// the field data and the condition string</param>
    /// <param name="conjuctionParameter">Conjuction parameter represents
    /// the conjuction that should be applied for <paramref name="conditionParameters"/>
    /// </param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>The dataset with records of the table that satisfies the conditions.
    /// Otherwise empty</returns>
    Task<DataSet> ReadRecordAsync(
        IEnumerable<(IDbDataParameter, string)> conditionParameters,
        string conjuctionParameter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Reads one or many records (as stream) from 2 joined Tables with inner join.
    /// </summary>
    /// <param name="other">The other table to join</param>
    /// <param name="joinParameters">Join parameters represents
    /// which fields to be join for the given Tables</param>
    /// <param name="conditionParameters">Condition parameters represents
    /// the field data and the condition string</param>
    /// <param name="conjuctionParameter">Conjuction parameter represents
    /// the conjuction that should be applied for <paramref name="conditionParameters"/>
    /// </param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>The dataset with records of the table that satisfies the conditions.
    /// Otherwise empty</returns>
    Task<DataSet> ReadRecordInnerJoinAsync(
        IDataTable other,
        IEnumerable<(IDbDataParameter, IDbDataParameter)> joinParameters,
        IEnumerable<(IDbDataParameter, string)> conditionParameters,
        string conjuctionParameter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Gets one or many records (as stream) from data table which satisfies the
    /// given condition
    /// </summary>
    /// <param name="conditionParameters">Condition parameters represents
    /// the field data and the condition string</param>
    /// <param name="conjuctionParameter">Conjuction parameter represents
    /// the conjuction that should be applied for <paramref name="conditionParameters"/>
    /// </param>
    /// <param name="cancellationToken">To cancel the database operation</param>
    /// <remarks>
    /// Need to dispose the reader to release the data table from use
    /// </remarks>
    /// <returns>Reader stream with records of the table that satisfies the conditions.
    /// Otherwise empty</returns>
    Task<IDataReader> ReadRecordStreamAsync(
        IEnumerable<(IDbDataParameter, string)> conditionParameters,
        string conjuctionParameter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Update a record in Data Table with the given id.
    /// </summary>
    /// <param name="id">Identifier of the record</param>
    /// <param name="updateParameters">Parameters that need to update with
    /// the record of the given <paramref name="id"/></param>
    /// <param name="cancellationToken">To cancel the operation</param>
    /// <returns>Returns success if updated successfully, otherwise <c>false</c></returns>
    Task<int> UpdateRecordAsync(
        IDbDataParameter id,
        IEnumerable<IDbDataParameter> updateParameters,
        CancellationToken cancellationToken);

    /// <summary>
    /// Delete a record in Data Table with the given id.
    /// </summary>
    /// <param name="id">Identifier of the record</param>
    /// <param name="operation">Query operation</param>
    /// <param name="conditionParameters">Condition parameters represents
    /// the field data and the condition string</param>
    /// <param name="conditionOperation">Operation for the condition</param>
    /// <param name="conjunctiveOperator">Conjuction operator should be applied for
    /// <paramref name="conditionParameters"/></param>
    /// <param name="cancellationToken">To cancel the operation</param>
    /// <returns>The number of rows deleted from the table.
    /// Otherwise <c>0</c></returns>
    Task<int> DeleteRecordAsync(
        IDbDataParameter id,
        string operation,
        IEnumerable<IDbDataParameter> conditionParameters,
        string conditionOperation,
        string conjunctiveOperator,
        CancellationToken cancellationToken);

    /// <summary>
    /// Delete a record in Data Table with the given id.
    /// </summary>
    /// <param name="id">Identifier of the record</param>
    /// <param name="operation">Query operation</param>
    /// <param name="cancellationToken">To cancel the operation</param>
    /// <returns>The number of rows deleted from the table.
    /// Otherwise <c>0</c></returns>
    Task<int> DeleteRecordAsync(
        IDbDataParameter id,
        string operation,
        CancellationToken cancellationToken);
}
