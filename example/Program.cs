// Does the COM client's part: Example HOST PORT USER PASSWORD "SQL"
using System;
using KNmPnfedBD;

static class Program
{
    static int Main(string[] args)
    {
        KNmPnfed server = new KNmPnfed();
        // Host and port must be set before any call that reaches the server, so this comes first
        // and the login below uses the user and password arguments.
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // A nonzero result means the login was refused; error then holds the text, and the program
        // stops with exit code 1.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine(server.BuscarFechaServidor());
        // On success dataOut is an object array with one element per row.
        if (server.EjecutarSQL(new object[] { args[4] }, out dataOut, out error) == 0)
            foreach (object row in (object[])dataOut) Console.WriteLine(row);
        else
            Console.WriteLine(error);
        server.Dispose();
        return 0;
    }
}
