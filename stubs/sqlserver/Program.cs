// Zastępstwo SQL Servera (stand-in): serwer TDS 7.4 dla SqlClient z Mono, który każde polecenie
// przekazuje do prawdziwego PostgreSQL przez Npgsql i odsyła jego wyniki. To nie jest SQL Server;
// patrz README.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Parametry varchar przychodzą w stronie kodowej 1250.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The listener binds only the loopback address, so only local clients can connect,
            // whereas SQL Server can also listen on other network interfaces.
            TcpListener nasluch = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
            nasluch.Start();
            Console.WriteLine("Nasłuch na " + nasluch.LocalEndpoint);

            // Każde połączenie (SqlClient trzyma je w puli) ma własny wątek.
            while (true)
            {
                TcpClient klient = nasluch.AcceptTcpClient();
                new Thread(new Polaczenie(klient).Obsluz) { IsBackground = true }.Start();
            }
        }
    }

    //=========================================================================

    /// <summary>
    /// Sesja SMP (MARS) albo, bez MARS, samo połączenie: składa żądanie z pakietów TDS i trzyma
    /// pakiety odpowiedzi, na które klient nie otworzył jeszcze okna.
    /// </summary>
    class Sesja
    {
        public ushort Id;
        public uint Wyslane;            // numer następnego pakietu DATA serwera
        public uint OknoKlienta = 4;    // klient przyjmuje pakiety o numerach mniejszych od tego
        public uint Odebrane;           // numer ostatniego pakietu DATA klienta
        public Queue<byte[]> Kolejka = new Queue<byte[]>();
        public MemoryStream Zadanie = new MemoryStream();
        public byte Typ, Status;
    }

    //=========================================================================

    class Polaczenie
    {
        private readonly TcpClient klient;
        private readonly NetworkStream siec;
        private NpgsqlConnection pg;
        private string uzytkownik, haslo, bazaLogowania, baza;
        private int rozmiarPakietu = 4096;
        private byte numerPakietu;

        public Polaczenie(TcpClient klient)
        {
            this.klient = klient;
            klient.NoDelay = true;
            siec = klient.GetStream();
        }

        //---------------------------------------------------------------------

        public void Obsluz()
        {
            try
            {
                // PRELOGIN: szyfrowanie nieobsługiwane, MARS tak, gdy klient o nie prosi
                byte[] prelogin = CzytajKomunikat().Zadanie.ToArray();
                bool mars = false;
                for (int i = 0; prelogin[i] != 0xFF; i += 5)
                    if (prelogin[i] == 4)
                        mars = prelogin[(prelogin[i + 1] << 8) | prelogin[i + 2]] == 1;
                byte[] odpowiedz = { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                                     12, 0, 0x07, 0xD0, 0, 0, 2, 0, 1 };
                WyslijSurowo(odpowiedz);

                if (!Zaloguj(CzytajKomunikat().Zadanie.ToArray()))
                    return;

                if (!mars)
                {
                    while (true)
                        WyslijSurowo(Wykonaj(CzytajKomunikat()));
                }

                // Po zalogowaniu klient MARS mówi SMP: nagłówek 16 bajtów, sesje w jednym połączeniu.
                Dictionary<ushort, Sesja> sesje = new Dictionary<ushort, Sesja>();
                while (true)
                {
                    byte[] n = Czytaj(16);
                    byte flagi = n[1];
                    ushort id = BitConverter.ToUInt16(n, 2);
                    byte[] dane = Czytaj(BitConverter.ToInt32(n, 4) - 16);

                    if ((flagi & 0x01) != 0)                    // SYN
                        sesje[id] = new Sesja { Id = id };
                    Sesja s = sesje[id];
                    s.OknoKlienta = BitConverter.ToUInt32(n, 12);

                    if ((flagi & 0x04) != 0)                    // FIN
                    {
                        Smp(s, 0x04, null);
                        sesje.Remove(id);
                        continue;
                    }
                    if ((flagi & 0x08) != 0)                    // DATA
                    {
                        s.Odebrane = BitConverter.ToUInt32(n, 8);
                        if (Dopisz(s, dane))
                            foreach (byte[] pakiet in Pakiety(Wykonaj(s)))
                                s.Kolejka.Enqueue(pakiet);
                        // Bez odpowiedzi ACK otwiera klientowi okno na dalsze pakiety żądania.
                        if (s.Kolejka.Count == 0)
                            Smp(s, 0x02, null);
                    }
                    while (s.Kolejka.Count > 0 && s.Wyslane < s.OknoKlienta)
                        Smp(s, 0x08, s.Kolejka.Dequeue());
                }
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                pg?.Dispose();
                klient.Close();
            }
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// LOGIN7: użytkownik, hasło i baza; o zalogowaniu decyduje PostgreSQL.
        /// </summary>
        private bool Zaloguj(byte[] d)
        {
            string Pole(int poz) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, poz), BitConverter.ToUInt16(d, poz + 2) * 2);

            rozmiarPakietu = BitConverter.ToInt32(d, 8);
            uzytkownik = Pole(40);
            // Hasło: XOR 0xA5 i zamiana połówek każdego bajtu
            byte[] h = Encoding.Unicode.GetBytes(Pole(44));
            for (int i = 0; i < h.Length; i++)
            {
                int b = h[i] ^ 0xA5;
                h[i] = (byte)((b << 4) | (b >> 4));
            }
            haslo = Encoding.Unicode.GetString(h);
            // An empty database name falls back to the fixed name master here, whereas SQL Server
            // uses the login's default database.
            bazaLogowania = Pole(68) == "" ? "master" : Pole(68);

            Tokeny t = new Tokeny();
            try
            {
                UzyjBazy(bazaLogowania);
            }
            catch (NpgsqlException)
            {
                t.Blad(18456, 14, "Login failed for user '" + uzytkownik + "'.");
                t.Done(0xFD, 0x02, 0);
                WyslijSurowo(t.Dane);
                return false;
            }

            // LOGINACK dla TDS 7.4
            const string program = "SqlServerStub";
            t.Write((byte)0xAD);
            t.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
            t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            t.BVarchar(program);
            t.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            t.EnvChange(1, baza, "");
            t.EnvChange(7, Tokeny.Collation, new byte[0], 1);
            t.EnvChange(4, rozmiarPakietu.ToString(), "4096");
            t.Done(0xFD, 0, 0);
            WyslijSurowo(t.Dane);
            return true;
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Otwiera połączenie z bazą PostgreSQL na loginie klienta; po odmowie zostaje poprzednia baza.
        /// </summary>
        private void UzyjBazy(string nazwa)
        {
            NpgsqlConnectionStringBuilder cs = new NpgsqlConnectionStringBuilder();
            cs.Host = "localhost";
            cs.Username = uzytkownik;
            cs.Password = haslo;
            cs.Database = nazwa;

            NpgsqlConnection nowe = new NpgsqlConnection(cs.ConnectionString);
            try
            {
                nowe.Open();
            }
            catch
            {
                nowe.Dispose();
                throw;
            }
            pg?.Dispose();
            pg = nowe;
            baza = nazwa;
        }

        //---------------------------------------------------------------------

        private byte[] Wykonaj(Sesja s)
        {
            byte[] d = s.Zadanie.ToArray();
            s.Zadanie.SetLength(0);
            Tokeny t = new Tokeny();
            byte koniec = s.Typ == 0x03 ? (byte)0xFE : (byte)0xFD;

            try
            {
                // Połączenie wzięte z puli: powrót do bazy logowania
                if ((s.Status & 0x18) != 0)
                {
                    UzyjBazy(bazaLogowania);
                    t.EnvChange(18, new byte[0], new byte[0], 1);
                }

                BinaryReader r = new BinaryReader(new MemoryStream(d), Encoding.Unicode);
                if (s.Typ == 0x01 || s.Typ == 0x03)
                    r.BaseStream.Position = r.ReadInt32();      // ALL_HEADERS

                if (s.Typ == 0x01)
                    Partia(t, Encoding.Unicode.GetString(d, (int)r.BaseStream.Position, d.Length - (int)r.BaseStream.Position));
                else if (s.Typ == 0x03)
                    Rpc(t, r);
                else
                    throw new NotSupportedException("Nieobsługiwany typ pakietu " + s.Typ);
            }
            catch (Exception ex)
            {
                // Every failure is reported as error 50000 with severity 16 and the PostgreSQL or
                // exception message, unlike SQL Server, which gives each kind of error its own
                // number.
                t.Blad(50000, 16, ex is PostgresException pe ? pe.MessageText : ex.Message);
                t.Done(koniec, 0x02, 0);
            }
            return t.Dane;
        }

        //---------------------------------------------------------------------

        private void Partia(Tokeny t, string sql)
        {
            // use [nazwa]: baza należy do połączenia, więc zmienia ją dla wszystkich jego sesji
            Match m = Regex.Match(sql, @"^\s*use\s+\[((?:[^\]]|\]\])+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
            // Only the bracketed form use [name], alone in the batch, switches databases here; use
            // name without brackets goes to PostgreSQL as written, while SQL Server accepts both.
            if (m.Success)
            {
                string nazwa = m.Groups[1].Value.Replace("]]", "]");
                string stara = baza;
                try
                {
                    UzyjBazy(nazwa);
                }
                catch (PostgresException ex)
                {
                    t.Blad(ex.SqlState == PostgresErrorCodes.InvalidCatalogName ? 911 : 916, 16, ex.MessageText);
                    t.Done(0xFD, 0x02, 0);
                    return;
                }
                t.EnvChange(1, nazwa, stara);
                t.Done(0xFD, 0, 0);
                return;
            }

            // IF EXISTS (zapytanie) polecenie: PostgreSQL go nie zna, więc najpierw select exists(...)
            m = Regex.Match(sql, @"^\s*if\s+exists\s*\(", RegexOptions.IgnoreCase);
            // Only an IF EXISTS at the very start of the batch is rewritten; all other text, T-SQL
            // included, goes to PostgreSQL unchanged, so syntax PostgreSQL cannot parse fails
            // instead of running as on SQL Server.
            if (m.Success)
            {
                int nawias = ZamykajacyNawias(sql, m.Length - 1);
                using (NpgsqlCommand jest = new NpgsqlCommand("select exists(" + sql.Substring(m.Length, nawias - m.Length) + ")", pg))
                {
                    if (!(bool)jest.ExecuteScalar())
                    {
                        t.Done(0xFD, 0, 0);
                        return;
                    }
                }
                sql = sql.Substring(nawias + 1);
            }

            Uruchom(t, new NpgsqlCommand(sql, pg), 0xFD);
        }

        //---------------------------------------------------------------------

        private static int ZamykajacyNawias(string sql, int otwierajacy)
        {
            int glebokosc = 0;
            for (int i = otwierajacy; i < sql.Length; i++)
            {
                if (sql[i] == '\'')
                {
                    i = sql.IndexOf('\'', i + 1);
                    if (i < 0)
                        break;
                }
                else if (sql[i] == '(')
                    glebokosc++;
                else if (sql[i] == ')' && --glebokosc == 0)
                    return i;
            }
            throw new NotSupportedException("IF EXISTS bez nawiasu zamykającego");
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Wykonuje polecenie w PostgreSQL i zapisuje jego wyniki: COLMETADATA, ROW… i DONE.
        /// </summary>
        private static void Uruchom(Tokeny t, NpgsqlCommand cmd, byte koniec)
        {
            using (cmd)
            using (NpgsqlDataReader r = cmd.ExecuteReader())
            {
                do
                {
                    if (r.FieldCount == 0)
                        continue;
                    string[] nazwy = new string[r.FieldCount];
                    Type[] typy = new Type[r.FieldCount];
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        nazwy[i] = r.GetName(i);
                        typy[i] = r.GetFieldType(i);
                    }
                    t.Kolumny(nazwy, typy);

                    long wiersze = 0;
                    for (; r.Read(); wiersze++)
                    {
                        t.Write((byte)0xD1);
                        for (int i = 0; i < typy.Length; i++)
                            t.Wartosc(typy[i], r.GetValue(i));
                    }
                    t.Done(koniec == 0xFD ? (byte)0xFD : (byte)0xFF, 0x11, wiersze);
                }
                while (r.NextResult());

                r.Close();
                t.Done(koniec, (ushort)(r.RecordsAffected >= 0 ? 0x10 : 0), Math.Max(r.RecordsAffected, 0));
            }
        }

        //---------------------------------------------------------------------

        private void Rpc(Tokeny t, BinaryReader r)
        {
            ushort dl = r.ReadUInt16();
            string procedura = dl == 0xFFFF ? "#" + r.ReadUInt16() : new string(r.ReadChars(dl));
            r.ReadUInt16();                                     // opcje

            List<string> nazwy = new List<string>();
            List<bool> wyjsciowe = new List<bool>();
            List<object> wartosci = new List<object>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                nazwy.Add(new string(r.ReadChars(r.ReadByte())));
                wyjsciowe.Add((r.ReadByte() & 0x01) != 0);
                wartosci.Add(Parametry.Wartosc(r));
            }

            // sp_executesql (ProcID 10): polecenie, deklaracja parametrów, potem same parametry
            if (procedura == "#10" || procedura.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                NpgsqlCommand cmd = new NpgsqlCommand((string)wartosci[0], pg);
                // The parameter declaration string in the second value is skipped and each value
                // is typed from its .NET type, whereas SQL Server types the parameters from that
                // declaration.
                for (int i = 2; i < nazwy.Count; i++)
                    cmd.Parameters.AddWithValue(nazwy[i].TrimStart('@'), wartosci[i]);
                Uruchom(t, cmd, 0xFE);
                return;
            }
            // Among procedures given by number only sp_executesql is handled; any other number
            // fails here, though SQL Server runs several system procedures sent that way.
            if (procedura.StartsWith("#"))
                throw new NotSupportedException("Nieobsługiwana procedura systemowa " + procedura);

            // Procedura składowana: CALL nazwa(@a, @b, …); parametry wyjściowe wracają jako RETURNVALUE.
            using (NpgsqlCommand cmd = new NpgsqlCommand("call " + procedura + "(" + string.Join(", ", nazwy) + ")", pg))
            {
                for (int i = 0; i < nazwy.Count; i++)
                    cmd.Parameters.AddWithValue(nazwy[i].TrimStart('@'), wartosci[i]);
                using (NpgsqlDataReader wynik = cmd.ExecuteReader())
                {
                    bool jestWiersz = wynik.Read();
                    for (int i = 0; i < nazwy.Count; i++)
                        if (wyjsciowe[i])
                            t.ParametrWyjsciowy((ushort)i, nazwy[i], jestWiersz ? wynik[nazwy[i].TrimStart('@')] : DBNull.Value);
                }
            }
            // The return status is always 0 here, whereas SQL Server sends the value the procedure
            // returned.
            t.Write((byte)0x79);                                // RETURNSTATUS
            t.Write(0);
            t.Done(0xFE, 0, 0);
        }

        //---------------------------------------------------------------------

        private byte[] Czytaj(int ile)
        {
            byte[] bufor = new byte[ile];
            siec.ReadExactly(bufor, 0, ile);
            return bufor;
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Dokłada pakiet TDS do żądania sesji; zwraca true po ostatnim pakiecie (EOM).
        /// </summary>
        private static bool Dopisz(Sesja s, byte[] pakiet)
        {
            if (s.Zadanie.Length == 0)
            {
                s.Typ = pakiet[0];
                s.Status = pakiet[1];
            }
            s.Zadanie.Write(pakiet, 8, pakiet.Length - 8);
            return (pakiet[1] & 0x01) != 0;
        }

        //---------------------------------------------------------------------

        private Sesja CzytajKomunikat()
        {
            Sesja s = new Sesja();
            while (true)
            {
                byte[] naglowek = Czytaj(8);
                byte[] pakiet = naglowek.Concat(Czytaj(((naglowek[2] << 8) | naglowek[3]) - 8)).ToArray();
                if (Dopisz(s, pakiet))
                    return s;
            }
        }

        //---------------------------------------------------------------------

        private List<byte[]> Pakiety(byte[] dane)
        {
            List<byte[]> pakiety = new List<byte[]>();
            int max = rozmiarPakietu - 8;
            for (int poz = 0; poz == 0 || poz < dane.Length; poz += max)
            {
                int dl = Math.Min(max, dane.Length - poz);
                byte[] p = new byte[8 + dl];
                p[0] = 0x04;
                p[1] = (byte)(poz + dl >= dane.Length ? 0x01 : 0x00);
                p[2] = (byte)((8 + dl) >> 8);
                p[3] = (byte)(8 + dl);
                p[6] = ++numerPakietu;
                Array.Copy(dane, poz, p, 8, dl);
                pakiety.Add(p);
            }
            return pakiety;
        }

        //---------------------------------------------------------------------

        private void WyslijSurowo(byte[] dane)
        {
            foreach (byte[] p in Pakiety(dane))
                siec.Write(p);
        }

        //---------------------------------------------------------------------

        private void Smp(Sesja s, byte flagi, byte[] dane)
        {
            byte[] p = new byte[16 + (dane?.Length ?? 0)];
            p[0] = 0x53;
            p[1] = flagi;
            BitConverter.GetBytes(s.Id).CopyTo(p, 2);
            BitConverter.GetBytes(p.Length).CopyTo(p, 4);
            BitConverter.GetBytes(flagi == 0x08 ? s.Wyslane++ : s.Wyslane).CopyTo(p, 8);
            BitConverter.GetBytes(s.Odebrane + 4).CopyTo(p, 12);
            dane?.CopyTo(p, 16);
            siec.Write(p);
        }
    }
}
