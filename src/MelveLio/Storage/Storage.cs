using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.MelveLio.Storage
{
    /// <summary>
    /// What a refund needs of a sold order: its fiscal receipt number, when it was opened, its UNP.
    /// </summary>
    public class OrderEntity
    {
        public decimal OrderNumber { get; set; }
        public DateTime OpenTime { get; set; }
        public string UNP { get; set; }
    }

    /// <summary>
    /// Keeps an OrderEntity per order in one JSON file in the front's data folder.
    /// </summary>
    public class Storage
    {
        private static readonly object fileLock = new object();

        private static string FilePath => Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "tremol_orders.json");

        private static Dictionary<Guid, OrderEntity> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<Guid, OrderEntity>>(File.ReadAllText(FilePath))
            : new Dictionary<Guid, OrderEntity>();

        public OrderEntity TryGetDataContext(Guid orderId)
        {
            lock (fileLock)
            {
                return Read().TryGetValue(orderId, out var entity) ? entity : null;
            }
        }

        public void Save(Guid orderId, OrderEntity entity)
        {
            lock (fileLock)
            {
                var orders = Read();
                orders[orderId] = entity;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(orders));
            }
        }
    }
}
