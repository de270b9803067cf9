// Example <host> <port> <user> <password>: calls KNmMgsri as a MIDAS client does through COM.
using System;
using System.Runtime.InteropServices;
using KNmMgsriBD;

static class Example
{
    /// <summary>
    /// Formats a result for one printed line: DBNull.Value as the word DBNull, an object array as
    /// its items in brackets (for example { "a", 2 } gives [a, 2]), and anything else through
    /// Convert.ToString.
    /// </summary>
    static string Show(object value)
    {
        object[] items = value as object[];
        if (value is DBNull)
            return "DBNull";
        return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
    }

    /// <summary>
    /// Prints the result of one call or, when it throws a COMException, its message, so a failed
    /// call does not stop the later ones; any other exception still ends the program.
    /// </summary>
    static void Run(string name, Func<string> call)
    {
        try
        {
            Console.WriteLine(name + ": " + call());
        }
        catch (COMException e)
        {
            Console.WriteLine(name + " failed: " + e.Message);
        }
    }

    static void Main(string[] args)
    {
        using (KNmMgsri gateway = new KNmMgsri())
        {
            // args must hold host, port, user and password; with fewer, the index throws here or
            // inside the first lambda, and Run does not catch that.
            gateway.Set_Appserver(args[0], args[1]);
            // owner and parameters are passed by reference to the AS_ calls below, so each call
            // gets whatever the previous one left in them.
            object data, owner = "owner", parameters = "p1";
            string text;
            int count;
            Run("ProgramLogin", () => gateway.ProgramLogin(new object[] { args[2], args[3] }, out data, out text) + " " + Show(data) + " '" + text + "'");
            Run("AsignaEmpresa", () => { gateway.AsignaEmpresa(new object[] { "EMP01" }); return "EMP01"; });
            Run("Generic", () => gateway.Generic(new object[] { "a", 2 }, out data) + " " + Show(data));
            Run("BuscarFechaServidor", () => gateway.BuscarFechaServidor().ToString("s"));
            Run("ActualizarSalidas", () => { gateway.ActualizarSalidas("NM001"); return "NM001"; });
            Run("BuscarPathProgramaArreglo", () => { gateway.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/p", "A", args[2], out data); return Show(data); });
            Run("GenerarRMT", () => gateway.GenerarRMT(new object[] { "r1", "r2", "r3" }).ToString());
            Run("EjecutarSQL", () => gateway.EjecutarSQL(new object[] { "select 1" }, out data, out text) + " " + Show(data) + " '" + text + "'");
            // Against KNmMgsriServer, this call and AS_Execute add fila 1 and fila 2 to Empleados,
            // so the reads below find the provider: AS_GetRecords with Count 0 prints fila 1 |
            // fila 2 (2), and row 1 prints fila 2.
            Run("AS_ApplyUpdates", () => Show(gateway.AS_ApplyUpdates("Empleados", "fila 1", 0, out count, ref owner)) + " errors " + count);
            Run("AS_Execute", () => { gateway.AS_Execute("Empleados", "fila 2", ref parameters, ref owner); return "fila 2"; });
            Run("AS_GetRecords", () => Show(gateway.AS_GetRecords("Empleados", 0, out count, 0, null, ref parameters, ref owner)).Replace("\n", " | ") + " (" + count + ")");
            Run("AS_GetProviderNames", () => Show(gateway.AS_GetProviderNames()));
            Run("AS_DataRequest", () => Show(gateway.AS_DataRequest("Empleados", new object[] { "x", "y" })));
            Run("AS_GetParams", () => Show(gateway.AS_GetParams("Empleados", ref owner)));
            Run("AS_RowRequest", () => Show(gateway.AS_RowRequest("Empleados", 1, 0, ref owner)));
        }
    }
}
