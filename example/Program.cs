// Plays the COM caller: Example.exe HOST PORT USER PASSWORD
using System;
using KNmApconBD;

static class Program
{
    static int Main(string[] args)
    {
        using (var apcon = new KNmApcon())
        {
            // The address must be set before any other call; the tests expect a call on a KNmApcon
            // that never had Set_Appserver to throw COMException.
            apcon.Set_Appserver(args[0], args[1]);
            object loginOut;
            string error;
            int login = apcon.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out error);
            Console.WriteLine("ProgramLogin: " + login);
            if (login != 0)
            {
                Console.WriteLine(error);
                return 1;
            }
            int errorCount, recsOut;
            // param starts as DBNull.Value, which the tests expect to reach the server as a
            // one-element array holding an empty string.
            object ownerData = null, param = DBNull.Value;
            object applied = apcon.AS_ApplyUpdates("clientes", "cliente de " + args[2], 0, out errorCount, ref ownerData);
            // The tests expect a null result from the server to reach the caller as DBNull.Value,
            // and that null means the update had no errors.
            Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "no errors" : applied) + ", records held: " + ownerData);
            object records = apcon.AS_GetRecords("clientes", 10, out recsOut, 0, "", ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " records: " + records);
            Console.WriteLine("BuscarFechaServidor: " + apcon.BuscarFechaServidor());
        }
        return 0;
    }
}
