/*
 * Persists a consolidation tree to SQL Server with one table per level, and removes the top-level
 * row when any step fails. CreateConsolidationShipment walks shipment, consolidations and boxes,
 * then each box's details and order numbers. It feeds every new row's ID, read back through OUTPUT
 * INSERTED.[ID], into the inserts for that row's children. All queries address tables through a
 * database name fixed at construction and pass values as SqlParameters via SqlHelper and the
 * Datahub connection. Each private method runs its statement synchronously and returns an
 * already-completed task, so awaited calls run strictly in sequence.
 */
using LanriNia.Helpers;
using System.Data.SqlClient;

namespace ValsaTor.Consignment
{
    public class ConsolidationHandler
    {
        /// <summary>
        /// Bracketed so it can be spliced straight into a three-part name such as
        /// [MiraRix].[Consignment].[Consolidations]. It is the only part of any query built by
        /// interpolation, and only the two constants below are ever assigned to it.
        /// </summary>
        private readonly string ConsignmentDatabaseName;

        /// <summary>
        /// The flag picks the development or production database; the schema and table names are
        /// the same in both.
        /// </summary>
        public ConsolidationHandler(bool isDevelopment)
        {
            if (isDevelopment)
            {
                ConsignmentDatabaseName = "[MiraRix_Development]";
            }
            else
            {
                ConsignmentDatabaseName = "[MiraRix]";
            }
        }

        /// <summary>
        /// Returns true when every row is inserted and false on any exception, which is swallowed
        /// rather than rethrown. For example, two consolidations that each hold one box with three
        /// details and one order number give 13 inserts: 1 shipment, 2 consolidations, 2 boxes, 6
        /// details and 2 order numbers.
        /// </summary>
        public async Task<bool> CreateConsolidationShipment(ConsolidationShipment consolidationShipment)
        {
            // Stays null until the shipment row exists, so the catch block knows whether there is
            // anything to remove.
            int? consolidationShipmentId = null;

            try
            {
                int consolidationShipment_ID = await InsertConsolidationShipmentRecord(consolidationShipment.Reference);
                consolidationShipmentId = consolidationShipment_ID;

                // A null Consolidations, Boxes, Details or Ordernumbers list throws here, which
                // lands in the catch and triggers the removal like any database error.
                foreach (var consolidation in consolidationShipment.Consolidations)
                {
                    int consolidations_ID = await InsertConsolidationRecord(consolidationShipmentId.Value, consolidation.Reference);
                    int? consolidationsId = consolidations_ID;

                    foreach (var box in consolidation.Boxes)
                    {
                        int consolidationBox_ID = await InsertConsolidationBoxRecord(consolidationsId.Value, box.BoxNumber);

                        // Details and order numbers both hang off the box ID just returned, so the
                        // box must be inserted before either loop runs.
                        foreach (var boxDetail in box.Details)
                        {
                            await InsertConsolidationBoxDetailRecord(consolidationBox_ID, boxDetail.Itemnumber, boxDetail.Description, boxDetail.Quantity, boxDetail.Weight);
                        }

                        foreach (var boxOrdernumber in box.Ordernumbers)
                        {
                            await InsertConsolidationBoxOrdernumberRecord(consolidationBox_ID, boxOrdernumber.Ordernumber);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Only the ConsolidationShipments row is deleted here; whether child rows already
                // inserted go with it depends on the database's own constraints.
                if (consolidationShipmentId.HasValue)
                {
                    await DeleteConsolidationShipmentRecord(consolidationShipmentId.Value);
                }

                return false;
            }
        }

        /// <summary>
        /// OUTPUT INSERTED.[ID] makes the INSERT return the new row's identity as a scalar. The
        /// (int) cast unboxes it and throws if the result is null or not an int, an error
        /// CreateConsolidationShipment catches. The other insert methods follow the same pattern.
        /// </summary>
        private Task<int> InsertConsolidationShipmentRecord(string reference)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[ConsolidationShipments]
                            ([Reference])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@reference )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@reference", reference));

            // Task.FromResult wraps a call that has already finished, so the database work blocks
            // the calling thread and the await in the caller completes at once.
            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Links the consolidation to its shipment through ConsolidationShipment_ID, the ID
        /// returned by the shipment insert.
        /// </summary>
        private Task<int> InsertConsolidationRecord(int consolidationShipmentId, string reference)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[Consolidations]
                            ([ConsolidationShipment_ID]
                            ,[Reference])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@consolidationShipmentId
                            ,@reference )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationShipmentId", consolidationShipmentId));
            parameters.Add(new SqlParameter("@reference", reference));

            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Links the box to its consolidation through Consolidation_ID.
        /// </summary>
        private Task<int> InsertConsolidationBoxRecord(int consolidationId, string boxNumber)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[ConsolidationBoxes]
                            ([Consolidation_ID]
                            ,[BoxNumber])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@consolidationId
                            ,@boxNumber )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationId", consolidationId));
            parameters.Add(new SqlParameter("@boxNumber", boxNumber));

            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Stores one order number per row against the box, so a box covering three orders gets
        /// three rows.
        /// </summary>
        private Task<int> InsertConsolidationBoxOrdernumberRecord(int consolidationBoxId, string ordernumber)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[ConsolidationBoxOrdernumbers]
                            ([ConsolidationBox_ID]
                            ,[Ordernumber])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@consolidationBoxId
                            ,@ordernumber )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationBoxId", consolidationBoxId));
            parameters.Add(new SqlParameter("@ordernumber", ordernumber));

            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Quantity and weight go to SqlParameter as decimal values, from which it infers a decimal
        /// SQL type.
        /// </summary>
        private Task<int> InsertConsolidationBoxDetailRecord(int consolidationBoxId, string itemnumber, string description, decimal quantity, decimal weight)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[ConsolidationBoxDetails]
                            ([ConsolidationBox_ID]
                            ,[Itemnumber]
                            ,[Description]
                            ,[Quantity]
                            ,[Weight])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@consolidationBoxId
                            ,@itemnumber
                            ,@description
                            ,@quantity
                            ,@weight )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationBoxId", consolidationBoxId));
            parameters.Add(new SqlParameter("@itemnumber", itemnumber));
            parameters.Add(new SqlParameter("@description", description));
            parameters.Add(new SqlParameter("@quantity", quantity));
            parameters.Add(new SqlParameter("@weight", weight));

            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Writes an item line directly under a consolidation in ConsolidationDetails, keyed by
        /// Consolidations_ID and with no weight column, unlike the box-level detail insert.
        /// </summary>
        private Task<int> InsertConsolidationDetailRecord(int consolidationsID, string itemnumber, string description, decimal quantity)
        {
            string query = $@"INSERT INTO {ConsignmentDatabaseName}.[Consignment].[ConsolidationDetails]
                            ([Consolidations_ID]
                            ,[Itemnumber]
                            ,[Description]
                            ,[Quantity])
                            OUTPUT INSERTED.[ID]
                            VALUES
                            (@consolidationsID
                            ,@itemnumber
                            ,@description
                            ,@quantity )";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationsID", consolidationsID));
            parameters.Add(new SqlParameter("@itemnumber", itemnumber));
            parameters.Add(new SqlParameter("@description", description));
            parameters.Add(new SqlParameter("@quantity", quantity));

            return Task.FromResult((int)SqlHelper.ExecuteScalarMsSql(query, ConnectionManager.GetDatahubConnection(), parameters));
        }

        /// <summary>
        /// Removes a shipment row by ID through ExecuteNonQueryMsSql, and an ID that matches
        /// nothing deletes no rows. The two delete methods below do the same for a consolidation
        /// and for a consolidation detail.
        /// </summary>
        private Task DeleteConsolidationShipmentRecord(int consolidationShipmentId)
        {
            string query = $@"DELETE FROM {ConsignmentDatabaseName}.[Consignment].[ConsolidationShipments]
                            WHERE [ID] = @consolidationShipmentId";
            
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationShipmentId", consolidationShipmentId));

            SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }

        private Task DeleteConsolidationRecord(int consolidationId)
        {
            string query = $@"DELETE FROM {ConsignmentDatabaseName}.[Consignment].[Consolidations]
                            WHERE [ID] = @consolidationId";
            
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationId", consolidationId));

            SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }

        private Task DeleteConsolidationDetailRecord(int consolidationDetailId)
        {
            string query = $@"DELETE FROM {ConsignmentDatabaseName}.[Consignment].[ConsolidationDetails]
                            WHERE [ID] = @consolidationDetailId";
            
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@consolidationDetailId", consolidationDetailId));

            SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Overwrites the reference, consignor IDs, booking and parcel numbers, IsProcessed and
        /// ModifiedDate of the row matched by ID. It leaves CreatedDate alone and writes
        /// ModifiedDate exactly as given, so the caller must set both ModifiedDate and ID
        /// beforehand.
        /// </summary>
        private Task UpdateConsolidationShipmentRecord(ConsolidationShipment consolidationShipment)
        {
            string query = $@"UPDATE {ConsignmentDatabaseName}.[Consignment].[ConsolidationShipments]
                            SET [Reference] = @reference
                               ,[ConsignorShipmentID] = @consignorShipmentId
                               ,[ConsignorActorID] = @consignorActorId
                               ,[ConsignorCarrierCSID] = @consignorCarrierCSId
                               ,[ConsignorSubCarrierCSID] = @consignorSubCarrierCSId
                               ,[ConsignorStackCSID] = @consignorStackCSId
                               ,[ConsignorProductCSID] = @consignorProductCSId
                               ,[BookingNumber] = @bookingNumber
                               ,[ParcelNumber] = @parcelNumber
                               ,[IsProcessed] = @isProcessed
                               ,[ModifiedDate] = @modifiedDate
                            WHERE [ID] = @id";

            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@reference", consolidationShipment.Reference));
            // Null values are swapped for DBNull.Value because ADO.NET treats a parameter whose
            // Value is null as not supplied; with DBNull the column is set to SQL NULL instead.
            parameters.Add(new SqlParameter("@consignorShipmentId", consolidationShipment.ConsignorShipmentID != null ? consolidationShipment.ConsignorShipmentID : DBNull.Value));
            parameters.Add(new SqlParameter("@consignorActorId", consolidationShipment.ConsignorActorID != null ? consolidationShipment.ConsignorActorID : DBNull.Value));
            parameters.Add(new SqlParameter("@consignorCarrierCSId", consolidationShipment.ConsignorCarrierCSID != null ? consolidationShipment.ConsignorCarrierCSID : DBNull.Value));
            parameters.Add(new SqlParameter("@consignorSubCarrierCSId", consolidationShipment.ConsignorSubCarrierCSID != null ? consolidationShipment.ConsignorSubCarrierCSID : DBNull.Value));
            parameters.Add(new SqlParameter("@consignorStackCSId", consolidationShipment.ConsignorStackCSID != null ? consolidationShipment.ConsignorStackCSID : DBNull.Value));
            parameters.Add(new SqlParameter("@consignorProductCSId", consolidationShipment.ConsignorProductCSID != null ? consolidationShipment.ConsignorProductCSID : DBNull.Value));
            parameters.Add(new SqlParameter("@bookingNumber", consolidationShipment.BookingNumber != null ? consolidationShipment.BookingNumber : DBNull.Value));
            parameters.Add(new SqlParameter("@parcelNumber", consolidationShipment.ParcelNumber != null ? consolidationShipment.ParcelNumber : DBNull.Value));
            // IsProcessed and ModifiedDate are non-nullable, so they go in directly without the
            // DBNull substitution.
            parameters.Add(new SqlParameter("@isProcessed", consolidationShipment.IsProcessed));
            parameters.Add(new SqlParameter("@modifiedDate", consolidationShipment.ModifiedDate));
            parameters.Add(new SqlParameter("@id", consolidationShipment.ID));

            SqlHelper.ExecuteNonQueryMsSql(query, ConnectionManager.GetDatahubConnection(), parameters);
            return Task.CompletedTask;
        }
    }
}
