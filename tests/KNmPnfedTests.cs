using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPnfedBD;
using Xunit;

namespace KNmPnfedBD.Tests
{
    /// <summary>Each job as the client calls it: KNmPnfed → ServiceWrapper → net.tcp → the stand-in server.</summary>
    public class KNmPnfedTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// One process for the whole class, so tables and rows persist from test to test.
        /// </summary>
        private readonly Servidor servidor;
        /// <summary>
        /// Only passed by ref to the AS_ calls and never assigned here, so it starts as null.
        /// </summary>
        private object ownerData;

        public KNmPnfedTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Asserts that EjecutarSQL returned 0, so an SQL error fails the test right here. Each
        /// returned element is one row as tab-joined text, for example "1\tx".
        /// </summary>
        private static object[] Sql(KNmPnfed server, string sql)
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { sql }, out dataOut, out error));
            return (object[])dataOut;
        }

        /// <summary>
        /// A connection with a one-second timeout to a table, lenta, whose every insert keeps the server busy
        /// longer. Under Mono, a channel closed after a timeout stops the host taking sessions: hence a server of its own.
        /// </summary>
        private static KNmPnfed Lenta(Servidor propio)
        {
            KNmPnfed server = propio.Conectar();
            // Table n holds 1 to 600. The trigger counts a triple cross join of n with itself,
            // which is 600 × 600 × 600 = 216,000,000 combinations for every insert into lenta.
            // That makes an insert outlast the one-second timeout set below.
            Sql(server, "CREATE TABLE lenta(a); CREATE TABLE n AS WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 600) SELECT x FROM c; "
                + "CREATE TRIGGER t AFTER INSERT ON lenta BEGIN SELECT count(*) FROM n a, n b, n c; END");
            // Reads the private field named channel through reflection. If that field is renamed,
            // GetField returns null and this line throws.
            object channel = typeof(KNmPnfed).GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromSeconds(1);
            return server;
        }

        [Fact]
        public void ProgramLogin_returns_the_user_or_the_servers_error()
        {
            // Built by hand rather than with Conectar, because the test checks the login results
            // itself.
            using (KNmPnfed server = new KNmPnfed())
            {
                server.Set_Appserver("localhost", servidor.Puerto);
                object dataOut;
                string error;
                Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);
                Assert.True(string.IsNullOrEmpty(error));

                // An empty password gives 1 and the server's message instead of the user.
                Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("Debe ingresar usuario y clave", error);
            }
        }

        [Fact]
        public void A_dropped_session_logs_in_again_and_retries()
        {
            // A private server, because this test kills the process.
            using (Servidor propio = new Servidor())
            {
                KNmPnfed server = propio.Conectar();
                // Killing the process and starting it again on the same port leaves the client
                // holding a session the new process doesn't know, and the in-memory tables are
                // lost.
                propio.Dispose();
                propio.Iniciar();
                // Mono reports the dropped session as a TimeoutException, which AS_GetRecords still retries.
                int recsOut;
                object parameters = DBNull.Value;
                // Expects the reconnect and retry to happen inside the call, with "7" as the
                // single row.
                Assert.Equal("7", server.AS_GetRecords("", -1, out recsOut, 0, "SELECT 7", ref parameters, ref ownerData));
            }
        }

        [Fact]
        public void AS_GetProviderNames_lists_the_tables()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                // StartsWith, because tables created by other tests in the shared process may
                // follow the three that the server creates at startup.
                Assert.StartsWith("salidas\nprogramas\nrmt", (string)server.AS_GetProviderNames());
            }
        }

        [Fact]
        public void AS_GetRecords_limits_binds_and_normalises()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                Sql(server, "CREATE TABLE articulos(codigo, nombre); INSERT INTO articulos VALUES (5, 'cinco'), (6, 'seis'), (7, 'siete')");
                int recsOut;
                object parameters = DBNull.Value;
                // A Count of 2 trims the three rows to two, and recsOut reports 2.
                Assert.Equal("5\tcinco\n6\tseis", server.AS_GetRecords("articulos", 2, out recsOut, 0, "SELECT * FROM articulos", ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);

                // A single value is bound as @p1, and the ref argument comes back as an empty
                // string.
                parameters = 5;
                Assert.Equal("cinco", server.AS_GetRecords("articulos", -1, out recsOut, 0, "SELECT nombre FROM articulos WHERE codigo = @p1", ref parameters, ref ownerData));
                Assert.Equal("", parameters);

                parameters = DBNull.Value;
                // With a null CommandText the whole table named by the provider is read, and a
                // Count of -1 means no limit, so all 3 rows come back.
                Assert.Equal("5\tcinco\n6\tseis\n7\tsiete", server.AS_GetRecords("articulos", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(3, recsOut);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_inserts_the_delta_and_counts_failed_rows()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                Sql(server, "CREATE TABLE clientes(id PRIMARY KEY, nombre)");
                int errorCount;
                // A delta that applies without errors gives DBNull.Value.
                Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", "1\tana\n2\tluis", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                Assert.Equal(new object[] { "1\tana", "2\tluis" }, Sql(server, "SELECT * FROM clientes"));

                // Row 3 inserts but row 1 breaks the primary key, so errorCount is 1 and the
                // result isn't DBNull.
                Assert.NotEqual(DBNull.Value, server.AS_ApplyUpdates("clientes", "3\teva\n1\tana", 0, out errorCount, ref ownerData));
                Assert.Equal(1, errorCount);

                using (Servidor propio = new Servidor())
                {
                    // The trigger outlasts the one-second timeout, which surfaces as a
                    // COMException.
                    Assert.Throws<COMException>(() => Lenta(propio).AS_ApplyUpdates("lenta", "1", 0, out errorCount, ref ownerData));
                    // A fresh session checks that the insert happened exactly once, so it wasn't
                    // repeated after the timeout.
                    Assert.Equal(new object[] { "1" }, Sql(propio.Conectar(), "SELECT count(*) FROM lenta"));
                }
            }
        }

        [Fact]
        public void AS_GetParams_gives_the_column_names()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                // Column names of salidas, in the order they were created, joined by tabs.
                Assert.Equal("programa\tusuario\tfecha", server.AS_GetParams("salidas", ref ownerData));
            }
        }

        [Fact]
        public void AS_RowRequest_gives_the_row()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                Sql(server, "CREATE TABLE filas(a); INSERT INTO filas VALUES ('x'), ('y')");
                // The second row inserted into filas has rowid 2, which is 'y'.
                Assert.Equal("y", server.AS_RowRequest("filas", 2, 0, ref ownerData));
            }
        }

        [Fact]
        public void AS_DataRequest_sends_the_items_and_DBNull_as_empty()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                // Items are joined with a tab, and a DBNull argument gives an empty string.
                Assert.Equal("a\t1", server.AS_DataRequest("filas", new object[] { "a", 1 }));
                Assert.Equal("", server.AS_DataRequest("filas", DBNull.Value));
            }
        }

        [Fact]
        public void AS_Execute_binds_the_parameter_and_reports_sql_errors_as_COMException()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                Sql(server, "CREATE TABLE notas(texto)");
                // The value is bound as @p1.
                object parameters = "hola";
                server.AS_Execute("notas", "INSERT INTO notas VALUES (@p1)", ref parameters, ref ownerData);
                Assert.Equal(new object[] { "hola" }, Sql(server, "SELECT texto FROM notas"));

                parameters = null;
                // SQL errors from AS_Execute arrive as a COMException that carries SQLite's
                // message.
                COMException ex = Assert.Throws<COMException>(() => server.AS_Execute("notas", "DELETE FROM nada", ref parameters, ref ownerData));
                Assert.Contains("no such table: nada", ex.Message);
            }
        }

        [Fact]
        public void Generic_echoes_the_data()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                object dataOut;
                // Echoes the array unchanged and returns its length, here 2.
                Assert.Equal(2, server.Generic(new object[] { "a", 2 }, out dataOut));
                Assert.Equal(new object[] { "a", 2 }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_gives_the_servers_date()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                // A one-minute margin each way, because server and test read the clock at
                // different moments.
                Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_records_the_logged_in_user()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                server.ActualizarSalidas("PRG1");
                // The user is ana because Conectar logged this session in as ana, and the session
                // keeps that user for later calls.
                Assert.Equal(new object[] { "ana" }, Sql(server, "SELECT usuario FROM salidas WHERE programa = 'PRG1'"));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_gives_each_path_and_empty_for_unknown()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                Sql(server, "INSERT INTO programas VALUES ('P1', '/bin/p1'), ('P2', '/bin/p2')");
                object dataOut;
                // X has no row in programas, so its slot is an empty string and the order of the
                // input is kept.
                server.BuscarPathProgramaArreglo(new object[] { "P1", "X", "P2" }, "", "", "", out dataOut);
                Assert.Equal(new object[] { "/bin/p1", "", "/bin/p2" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMT_keeps_the_assigned_company()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                server.AsignaEmpresa(new object[] { "EMP1" });
                int id = server.GenerarRMT(new object[] { "a", "b" });
                // The row joins the company set earlier in the same session with the data "a\tb",
                // giving "EMP1\ta\tb".
                Assert.Equal(new object[] { "EMP1\ta\tb" }, Sql(server, "SELECT empresa, datos FROM rmt WHERE rowid = " + id));
            }
        }

        [Fact]
        public void EjecutarSQL_gives_rows_or_the_error()
        {
            using (KNmPnfed server = servidor.Conectar())
            {
                // A NULL field becomes an empty field, so the second row reads "2\t".
                Assert.Equal(new object[] { "1\tx", "2\t" }, Sql(server, "SELECT 1, 'x' UNION ALL SELECT 2, NULL"));

                object dataOut;
                string error;
                // An SQL error is reported through the return value 1 and error, not as an
                // exception, unlike the timeout below.
                Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out dataOut, out error));
                Assert.Contains("no such table: nada", error);

                using (Servidor propio = new Servidor())
                {
                    Assert.Throws<COMException>(() => Lenta(propio).EjecutarSQL(new object[] { "INSERT INTO lenta VALUES (1)" }, out dataOut, out error));
                    // The timed-out insert still ran once.
                    Assert.Equal(new object[] { "1" }, Sql(propio.Conectar(), "SELECT count(*) FROM lenta"));
                }
            }
        }

        [Fact]
        public void A_call_after_Dispose_is_a_COMException()
        {
            KNmPnfed server = servidor.Conectar();
            server.Dispose();
            // After Dispose, any call is expected to raise a COMException.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
