/*
 * Points a KSlMreec client at the application server named by the host and port arguments, logs in
 * as the user argument and, only when ProgramLogin returns 0, stores a three-byte packet under
 * "Clientes", reads records back, asks for the server's date and runs SELECT 1, printing each
 * result; Show turns array results into readable text.
 */
using System;
using System.Linq;
using KSlMreecBD;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example host port user.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var server = new KSlMreec();
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + (login == 0 ? Show(dataOut) : error));
            if (login == 0)
            {
                int errorCount;
                object ownerData = "";
                server.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, -1, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");

                int recsOut;
                object parameters = DBNull.Value;
                Console.WriteLine("AS_GetRecords: " + Show(server.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData)));
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                int sql = server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + sql + " " + (sql == 0 ? Show(dataOut) : error));
            }
            server.Dispose();
        }

        static string Show(object value)
        {
            // An array prints as its elements in brackets, so the packet { 1, 2, 3 } shows as
            // [1,2,3]; other values go through Convert.ToString, which gives "" for null.
            return value is Array ? "[" + string.Join(",", ((Array)value).Cast<object>()) + "]" : Convert.ToString(value);
        }
    }
}
