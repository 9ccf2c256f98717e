/*
 * Registers a SQL Server Compact 4.0 provider factory in the in-memory system.data configuration
 * table and adjusts storage paths for a 32-bit process on 64-bit Windows. Initialize removes any
 * row with the same invariant name and then adds a fresh one. EnsureStoragePath rewrites a
 * system32 segment to SysWOW64 and creates each missing directory along the way.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;

namespace SQLCompact
{
    internal static class SQL40 // register Microsoft SQL Server Compact Data Provider 4.0
    {
        // SqlServerCEFactory | .NET Framework 4.0
        public static void Initialize()
        {
            try
            {
                const string name = "Microsoft SQL Server Compact Data Provider 4.0";
                const string invariantName = "System.Data.SqlServerCe.3.5";
                const string description = ".NET Framework Data Provider for Microsoft SQL Server Compact";
                const string type = "System.Data.SqlServerCe.SqlCeProviderFactory, System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                // When the section is null or has no tables, nothing is added, but the connected
                // message below is still logged.
                var section = ConfigurationManager.GetSection("system.data") as DataSet;
                if (section != null && section.Tables.Count > 0)
                {
                    var dataTable = section.Tables[0];
                    foreach (DataRow row in dataTable.Rows)
                        if (row["InvariantName"] as string == invariantName)
                        {
                            dataTable.Rows.Remove(row);
                            // Breaking right after Remove stops the foreach before it enumerates
                            // the row collection it has just changed.
                            break;
                        }
                    
                    dataTable.Rows.Add(name, description, invariantName, type);
                }

                Brarovo.Front.Api.PluginContext.Log.Info("Microsoft SQL Server Compact Data Provider 4.0 connected");
            }
            catch (ConstraintException)
            {
                Brarovo.Front.Api.PluginContext.Log.Info("Microsoft SQL Server Compact Data Provider 4.0 not connected");
            }
        }

        public static string EnsureStoragePath(string storagePath)
        {
            // Only a 32-bit process on a 64-bit OS has its path rewritten, and every other case
            // returns the path unchanged.
            if (!Environment.Is64BitOperatingSystem || Environment.Is64BitProcess)
            {
                return storagePath;
            }
            
            var relativePaths = storagePath.Split(Path.DirectorySeparatorChar).Select(s => s.ToLower() == "system32" ? "SysWOW64" : s).ToArray();
            if (!relativePaths.Contains("SysWOW64"))
            {
                return storagePath;
            }
            
            string basePath = string.Empty;
            bool firstItem = true;

            foreach (var item in relativePaths)
            {
                // Path.Combine with a bare drive segment such as C: would give a drive-relative
                // path, so a separator is inserted after the first two characters, turning C: into
                // C:\. The first segment needs at least two characters.
                basePath = Path.Combine(basePath, firstItem ? item.Insert(2, Path.DirectorySeparatorChar.ToString()) : item);
                firstItem = firstItem ? false : firstItem;

                if (Directory.Exists(basePath))
                {
                    continue;
                }

                Brarovo.Front.Api.PluginContext.Log.InfoFormat("Creating \'{0}\'", basePath);
                Directory.CreateDirectory(basePath);
            }
            return String.Join(Path.DirectorySeparatorChar.ToString(), relativePaths);
        }
    }
}
