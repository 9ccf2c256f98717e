/*
 * Keeps one process-wide LINQ to SQL context over a SQL Server Compact file and uses it to record
 * shifts, the orders and prepayments in them, and each shift's running cash and income totals.
 * CreateDB must run first: it builds the file path, creates the shared instance through
 * GetInstance and stores it in PluginHelpers.TremolStorage, and on a new file creates the schema
 * and opens the first shift. The shift and order methods reach the database through the static
 * _instance rather than this, and each runs inside ExecuteDatabaseOperation. Most of them find
 * their target through GetOpenedShift, the newest shift that has no close time.
 */
namespace Brarovo.Front.Api.MelveLio.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Newtonsoft.Json;
    using Brarovo.Front.Api.Data.Payments;
    using Brarovo.Front.Api.Exceptions;
    using SQLCompact;

    public class TremolContext : DataContext
    {
        /// <summary>
        /// The shared context. It is volatile so that the unlocked first check in GetInstance sees
        /// a fully constructed object once another thread has published it.
        /// </summary>
        private static volatile TremolContext _instance;
        private static readonly object _lock = new object();
        /// <summary>
        /// The file name carries VersionDB, so a different database version opens a different file,
        /// and CreateDB treats that file as new.
        /// </summary>
        private static readonly string dbName = "tremol_" + PluginHelpers.VersionDB + ".sdf";
        private static MappingSource mappingSource = new AttributeMappingSource();
        /// <summary>
        /// The static lock taken by both ExecuteDatabaseOperation overloads, so all of them share
        /// one lock across every caller.
        /// </summary>
        private static object lockShiftControlDBContext1 = new object();

        public static void CreateDB(Guid? deviceId = default(Guid?))
        {
            var dbpath = SQL40.EnsureStoragePath(
                PluginContext.Integration.GetDataStorageDirectoryPath());

            // With a device id each device gets its own subfolder, for example
            // <storage>\<guid>\tremol_<version>.sdf. Without one the file sits directly in the
            // storage folder.
            if (deviceId != null)
            {
                dbpath = Path.Combine(dbpath, deviceId.ToString()) ;
            }

            var dbFullName = Path.Combine(dbpath, dbName);

            // The folder must exist before the database file can be created in it. CreateDirectory
            // does nothing if the folder is already there.
            Directory.CreateDirectory(dbpath);

            PluginContext.Log.Info("Database path : " + dbpath);

            // Sets read-write file mode, a 2048 MB size cap, a 300000 ms (five-minute) lock wait
            // and a one-second flush interval. GetInstance returns any context that already
            // exists, so on a later CreateDB call, even with another device id, this connection
            // string is ignored.
            PluginHelpers.TremolStorage =
                    GetInstance("Persist Security Info = False; " +
                                "Data Source = \"" + dbFullName + "\"; " +
                                "File Mode = 'Read Write'; " +
                                "Max Database Size = 2048; " +
                                "SSCE:Default Lock Timeout=300000; " +
                                "Flush interval = 1");

            try
            {
                // Only a missing file is set up here: the schema comes from the mapping
                // attributes, and a first shift is opened so that methods reading the opened shift
                // find one from the start.
                if (!PluginHelpers.TremolStorage.DatabaseExists())
                {
                    PluginHelpers.TremolStorage.CreateDatabase();
                    PluginHelpers.TremolStorage.SubmitChanges();
                    PluginContext.Log.Info("Database " + dbName + " v." + PluginHelpers.VersionDB + " not found and created successful.");
                    PluginHelpers.TremolStorage.OpenShift();
                    PluginContext.Log.Info("First shift opened.");
                }

                PluginContext.Log.Info("Database found. Connection successful.");
            }
            catch (Exception ex)
            {
                // Failures in the existence check or in creation reach the caller as
                // CannotCreateEntityException carrying only the original message. GetInstance runs
                // before the try, so its errors are not wrapped.
                throw new CannotCreateEntityException(ex.Message);
            }
        }

        /// <summary>
        /// Double-checked locking. The outer check skips the lock once the context exists. The
        /// inner check stops two threads that both saw null from each building a context. The
        /// connection argument matters only on the first successful call.
        /// </summary>
        public static TremolContext GetInstance(string connection)
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance =  new TremolContext(connection);
                    }
                }
            }

            return _instance;
        }

        private Object lockShiftControlDBContext = new Object();

        public TremolContext(string connection) :
            base(connection, mappingSource)
        {
        }

        public TremolContext(System.Data.IDbConnection connection) :
            base(connection, mappingSource)
        {
        }

        public TremolContext(string connection, MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        public TremolContext(System.Data.IDbConnection connection, MappingSource mappingSource) :
            base(connection, mappingSource)
        {
        }

        public Table<Orders> Orders
        {
            get
            {
                return GetTable<Orders>();
            }
        }

        public Table<Prepayments> Prepayments
        {
            get
            {
                return GetTable<Prepayments>();
            }
        }

        public Table<Shifts> Shifts
        {
            get
            {
                return GetTable<Shifts>();
            }
        }

        public Shifts GetOpenedShift()
        {
            // Orders shifts by open time, newest first, and takes the first one whose Closed is
            // null. It returns null when no shift is open. The other methods call it from inside
            // their own locked lambdas, which works because the lock is re-entrant on the same
            // thread.
            return ExecuteDatabaseOperation(() => TremolContext._instance.Shifts.OrderByDescending(d => d.Opened).FirstOrDefault(x => x.Closed == null));
        }

        public Shifts OpenShift(int shiftNum = 0)
        {
            return ExecuteDatabaseOperation(() =>
            {
                var shifts = TremolContext._instance.Shifts;
                // A new shift starts with both totals at zero and ShiftNum at 0 unless a number is
                // passed in. The result is read back through GetOpenedShift rather than returned
                // directly.
                var shift = new Shifts
                {
                    Opened = DateTime.Now,
                    CashSum = 0M,
                    TotalIncomeSum = 0M,
                    ShiftNum = shiftNum,
                };
                shifts.InsertOnSubmit(shift);
                TremolContext._instance.SubmitChanges();

                return GetOpenedShift();
            });
        }

        /// <summary>
        /// Stamps the close time and overwrites both totals with the given values instead of adding
        /// to them. Afterwards GetOpenedShift returns the next-newest open shift, or null if there
        /// is none.
        /// </summary>
        public Shifts CloseShift(decimal cashSum, decimal totalIncomeSum)
        {
            return ExecuteDatabaseOperation(() =>
            {
                var shift = GetOpenedShift();
                shift.Closed = DateTime.Now;
                shift.CashSum = cashSum;
                shift.TotalIncomeSum = totalIncomeSum;

                TremolContext._instance.SubmitChanges();
                return shift;
            });
        }

        /// <summary>
        /// Adds to CashSum only and leaves TotalIncomeSum untouched. For example, CashSum 100 after
        /// PayIn(30) becomes 130.
        /// </summary>
        public Shifts PayIn(decimal sum)
        {
            return ExecuteDatabaseOperation(() =>
            {
                var shift = GetOpenedShift();
                shift.CashSum = shift.CashSum + sum;

                TremolContext._instance.SubmitChanges();
                return GetOpenedShift();
            });
        }

        /// <summary>
        /// The mirror of PayIn. CashSum 100 after PayOut(30) becomes 70, and nothing stops the
        /// total from going below zero.
        /// </summary>
        public Shifts PayOut(decimal sum)
        {
            return ExecuteDatabaseOperation(() =>
            {
                var shift = GetOpenedShift();
                shift.CashSum = shift.CashSum - sum;

                TremolContext._instance.SubmitChanges();
                return GetOpenedShift();
            });
        }

        public Orders GetOrderById(Guid orderId, bool IsRefund)
        {
            // Searches only the current shift's orders. If several rows share the same OrderId and
            // refund flag, the one with the highest Id, the latest inserted, wins. It returns null
            // when nothing matches.
            return ExecuteDatabaseOperation(() => GetOpenedShift().Orders.OrderByDescending(xd => xd.Id).FirstOrDefault(o => o.OrderId == orderId && o.IsRefund == IsRefund));
        }

        public Orders AddOrderById(Guid orderId, bool IsRefund)
        {
            return ExecuteDatabaseOperation(() =>
            {
                // Adding the order to the shift's collection links the two, and SubmitChanges
                // inserts the row and syncs its identity Id. Reading it back through GetOrderById
                // finds this row because it now has the highest Id.
                GetOpenedShift().Orders.Add(new Orders { OrderId = orderId, IsRefund = IsRefund });
                TremolContext._instance.SubmitChanges();

                return GetOrderById(orderId, IsRefund);
            });
        }

        public List<OrderData> GetAllOrders()
        {
            return ExecuteDatabaseOperation(() =>
            {
                List<OrderData> res = new List<OrderData>();
                var orders = GetOpenedShift().Orders;
                if (orders != null && orders.Any())
                {
                    foreach (var order in orders)
                    {
                        try
                        {
                            // An order whose stored data is missing or fails to deserialize is
                            // dropped by the empty catch. The returned list can therefore be
                            // shorter than the shift's order count.
                            var row = JsonConvert.DeserializeObject<OrderData>(Encoding.UTF8.GetString(order?.OrderData?.ToArray() ?? new byte[1]));
                            res.Add(row);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }

                return res;
            });
        }

        public void AddChequeToDb(OrderData preparedData, int OrderNumber, bool IsRefund, List<string> messageToAlgo,
            IEnumerable<XElement> slip, string serialNum, string invoiceNum)
        {
            ExecuteDatabaseOperation(() =>
            {
                // Reuses the current shift's order row for this OrderId and refund flag, or
                // creates one. A sale and a refund of the same OrderId are kept as separate rows.
                var cheque = GetOrderById(preparedData.OrderId, IsRefund);
                if (cheque == null)
                {
                    cheque = AddOrderById(preparedData.OrderId, IsRefund);
                }

                // A prepayment adds a child row and leaves the order's own fields as they were. A
                // null PrepaymentId throws here and reaches the caller as the generic database
                // error.
                if (preparedData.isPrepayment)
                {
                    cheque.Prepayments.Add(new Prepayments
                    {
                        PrepaymentId = preparedData.PrepaymentId.Value,
                        PrepayData =  Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(preparedData)) ?? new byte[0],
                        PrepayCheque = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(slip)) ?? new byte[0],
                        PrepayTextCheque = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(messageToAlgo)) ?? new byte[0],
                        SerialNo = serialNum,
                        RelatedInvoiceNum = invoiceNum
                    });
                }
                else
                {
                    // For a non-prepayment call this overwrites the order's stored data, cheque,
                    // text, serial, number and invoice. A repeat call for the same order therefore
                    // replaces what was stored before.
                    cheque.OrderId = preparedData.OrderId;
                    cheque.OrderData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(preparedData)) ?? new byte[0];
                    cheque.OrderCheque = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(slip)) ?? new byte[0];
                    cheque.OrderTextCheque = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(messageToAlgo)) ?? new byte[0];
                    cheque.SerialNo = serialNum;
                    cheque.OrderNumber = OrderNumber;
                    cheque.RelatedInvoiceNum = invoiceNum;
                }

                // Only cash payments count toward the cash total, while every payment counts
                // toward income. For example, 50 cash plus 30 card gives +50 cash and +80 income.
                // When Payments is null both totals are 0, and prepayments add to the totals too.
                var plusCashSum =
                    preparedData.Payments?.Where(x => x.PaymentTypeKind == PaymentTypeKind.Cash)
                        .Sum(s => s.Sum) ?? 0;

                var plusTotalIncomeSum = preparedData.Payments?.Sum(s => s.Sum) ?? 0;

                // The cheque is saved in its own SubmitChanges before the totals are added in a
                // second one inside ChangeShiftSum.
                TremolContext._instance.SubmitChanges();
                ChangeShiftSum(plusCashSum, plusTotalIncomeSum);
            });
        }

        /// <summary>
        /// Adds to both running totals rather than replacing them, so negative arguments subtract.
        /// </summary>
        public void ChangeShiftSum(decimal cashSum, decimal totalIncomeSum)
        {
            ExecuteDatabaseOperation(() =>
            {
                var shift = GetOpenedShift();
                shift.CashSum = shift.CashSum + cashSum;
                shift.TotalIncomeSum = shift.TotalIncomeSum + totalIncomeSum;

                TremolContext._instance.SubmitChanges();
            });
        }

        /// <summary>
        /// Runs on the single shared context under the static lock the void overload takes too, so
        /// every operation on it is serialized. Any exception is logged
        /// together with its chain of inner exceptions and rethrown as a plain "Database Error", so
        /// callers see only that message. Nested calls re-enter the same lock, which Monitor allows
        /// on the same thread.
        /// </summary>
        private T ExecuteDatabaseOperation<T>(Func<T> func)
        {
            try
            {
                lock (lockShiftControlDBContext1)
                {
                    return func.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Database operation failed: {0}", ExceptionMessages(ex));
                throw new Exception("Database Error");
            }
        }

        /// <summary>
        /// This overload is static and takes the same static lock as the generic one. The void
        /// operations (AddChequeToDb, ChangeShiftSum) hold it while they call the generic helpers
        /// inside.
        /// </summary>
        private static void ExecuteDatabaseOperation(Action action)
        {
            try
            {
                lock (lockShiftControlDBContext1)
                {
                    action.Invoke();
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Database operation failed: {0}", ExceptionMessages(ex));
                throw new Exception("Database Error");
            }
        }

        private static string ExceptionMessages(Exception ex)
        {
            // Walks down the InnerException chain and joins the full text of each exception with
            // two spaces, ending at the innermost one.
            return ex.InnerException != null ? ex.ToString() + "  " + ExceptionMessages(ex.InnerException) : ex.ToString();
        }

        /// <summary>
        /// Looked up from PluginContext on every access, so the logger in use is whatever
        /// PluginContext holds at that moment.
        /// </summary>
        private static ILog Log
        {
            get { return PluginContext.Log; }
        }
    }
}
