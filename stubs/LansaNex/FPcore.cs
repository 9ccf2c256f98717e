// Stand-in for Tremol's client library core (FPcore, SException, SErrorType): Do sends one named
// command with name/value arguments to ZFPLabServer and CreateRes turns the answer into a result
// type. Here the server and the device are the in-process stand-in in Device.cs.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LansaNex
{
    public enum SErrorType { ServerAddressNotSet, ServerConnectionError, ServerDeviceNotConnected, FPException }

    public class SException : Exception
    {
        public SException(SErrorType errType, string message, int ste1 = 0, int ste2 = 0) : base(message)
        {
            ErrType = errType;
            STE1 = ste1;
            STE2 = ste2;
        }

        public SErrorType ErrType { get; }
        /// <summary>The device's two status bytes of a refused command.</summary>
        public int STE1 { get; }
        public int STE2 { get; }
    }

    public class FPcore
    {
        public string ServerAddress { get; set; }
        public bool useDebugOutput { get; set; }
        public string VersionCore => "1.0 (stand-in)";
        /// <summary>The error type and message of the last command the server or device refused.</summary>
        public SErrorType lastError_Code { get; private set; }
        public string lastError_Message { get; private set; }

        /// <summary>Sends the command with its arguments given as name, value, name, value, ...</summary>
        public Dictionary<string, object> Do(string command, params object[] nameValuePairs)
        {
            var args = new Dictionary<string, object>();
            for (var i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                args[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
            }
            if (useDebugOutput)
            {
                Console.WriteLine("FPcore.Do " + command);
            }
            try
            {
                return Device.Server(ServerAddress).Execute(command, args);
            }
            catch (SException e)
            {
                lastError_Code = e.ErrType;
                lastError_Message = e.Message;
                throw;
            }
        }

        /// <summary>
        /// Fills T's properties from the answer's values of the same names; a T that is a single
        /// value (string, number, date) takes the answer's only value; no answer gives none.
        /// </summary>
        public T CreateRes<T>(Dictionary<string, object> answer)
        {
            var type = typeof(T);
            if (answer == null)
            {
                return default(T);
            }
            if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime))
            {
                foreach (var value in answer.Values)
                {
                    return (T)ConvertTo(value, type);
                }
                return default(T);
            }
            var result = Activator.CreateInstance<T>();
            foreach (var property in type.GetProperties())
            {
                if (property.CanWrite && answer.TryGetValue(property.Name, out var value))
                {
                    property.SetValue(result, ConvertTo(value, property.PropertyType));
                }
            }
            return result;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
