// Zastępstwo SQL Servera (stand-in): zapis tokenów odpowiedzi TDS 7.4 i odczyt parametrów RPC.
// To nie jest SQL Server; patrz README.
using System.Text;

namespace SqlServerStub
{
    /// <summary>
    /// Strumień tokenów odpowiedzi (little-endian), dzielony potem na pakiety TDS.
    /// </summary>
    class Tokeny : BinaryWriter
    {
        public static readonly Encoding Cp1250 = Encoding.GetEncoding(1250);

        // Collation serwera: Polish (LCID 0x0415, strona kodowa 1250), ignoruje wielkość liter.
        public static readonly byte[] Collation = { 0x15, 0x04, 0x10, 0x00, 0x00 };

        public Tokeny() : base(new MemoryStream(), Encoding.Unicode) { }

        public byte[] Dane => ((MemoryStream)BaseStream).ToArray();

        //---------------------------------------------------------------------

        public void BVarchar(string s)
        {
            Write((byte)s.Length);
            Write(Encoding.Unicode.GetBytes(s));
        }

        //---------------------------------------------------------------------

        public void Done(byte token, ushort status, long wiersze)
        {
            Write(token);
            Write(status);
            Write((ushort)0);
            Write(wiersze);
        }

        //---------------------------------------------------------------------

        public void Blad(int numer, byte klasa, string komunikat)
        {
            byte[] tekst = Encoding.Unicode.GetBytes(komunikat);
            Write((byte)0xAA);
            Write((ushort)(4 + 1 + 1 + 2 + tekst.Length + 1 + 1 + 4));
            Write(numer);
            // State is always 1, server and procedure names stay empty and the line number is
            // always 1 here, whereas SQL Server reports the real values.
            Write((byte)1);                 // stan
            Write(klasa);
            Write((ushort)komunikat.Length);
            Write(tekst);
            Write((byte)0);                 // nazwa serwera
            Write((byte)0);                 // nazwa procedury
            Write(1);                       // numer linii
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// ENVCHANGE z nową i starą wartością zapisanymi jako B_VARCHAR albo B_VARBYTE.
        /// </summary>
        public void EnvChange(byte typ, byte[] nowa, byte[] stara, int dzielnik)
        {
            Write((byte)0xE3);
            Write((ushort)(1 + 1 + nowa.Length + 1 + stara.Length));
            Write(typ);
            Write((byte)(nowa.Length / dzielnik));
            Write(nowa);
            Write((byte)(stara.Length / dzielnik));
            Write(stara);
        }

        public void EnvChange(byte typ, string nowa, string stara)
        {
            EnvChange(typ, Encoding.Unicode.GetBytes(nowa), Encoding.Unicode.GetBytes(stara), 2);
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// TYPE_INFO dla typu .NET: INTN, BITN, DATETIMN, VARBINARY(max), a dla pozostałych NVARCHAR(max).
        /// </summary>
        public void TypInfo(Type typ)
        {
            // Any type other than these five, such as decimal, double or Guid, is declared as
            // NVARCHAR(max) and sent as text, unlike SQL Server, which sends its native numeric
            // and other types.
            if (typ == typeof(int)) { Write((byte)0x26); Write((byte)4); }
            else if (typ == typeof(long)) { Write((byte)0x26); Write((byte)8); }
            else if (typ == typeof(bool)) { Write((byte)0x68); Write((byte)1); }
            else if (typ == typeof(DateTime)) { Write((byte)0x6F); Write((byte)8); }
            else if (typ == typeof(byte[])) { Write((byte)0xA5); Write((ushort)0xFFFF); }
            else { Write((byte)0xE7); Write((ushort)0xFFFF); Write(Collation); }
        }

        //---------------------------------------------------------------------

        public void Wartosc(Type typ, object v)
        {
            bool pusta = v == null || v is DBNull;
            if (typ == typeof(int) || typ == typeof(long) || typ == typeof(bool) || typ == typeof(DateTime))
            {
                if (pusta) { Write((byte)0); return; }
                if (v is int i) { Write((byte)4); Write(i); }
                else if (v is long l) { Write((byte)8); Write(l); }
                else if (v is bool b) { Write((byte)1); Write(b); }
                else
                {
                    // DATETIME: dni od 1900-01-01 i trzechsetne części sekundy od północy
                    DateTime d = (DateTime)v;
                    Write((byte)8);
                    Write((d.Date - new DateTime(1900, 1, 1)).Days);
                    Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                }
                return;
            }

            // Typy (max) idą jako PLP: długość całkowita, kawałki i zero na końcu.
            if (pusta) { Write(ulong.MaxValue); return; }
            byte[] dane = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            Write((ulong)dane.Length);
            if (dane.Length > 0) { Write(dane.Length); Write(dane); }
            Write(0);
        }

        //---------------------------------------------------------------------

        public void Kolumny(string[] nazwy, Type[] typy)
        {
            Write((byte)0x81);
            Write((ushort)nazwy.Length);
            for (int i = 0; i < nazwy.Length; i++)
            {
                Write(0);                   // UserType
                Write((ushort)0x0001);      // nullable
                TypInfo(typy[i]);
                BVarchar(nazwy[i]);
            }
        }

        //---------------------------------------------------------------------

        public void ParametrWyjsciowy(ushort numer, string nazwa, object v)
        {
            // A null output value is typed as INTN whatever the parameter was declared as, whereas
            // SQL Server sends the declared type.
            Type typ = v == null || v is DBNull ? typeof(int) : v.GetType();
            Write((byte)0xAC);
            Write(numer);
            BVarchar(nazwa);
            Write((byte)0x01);              // parametr wyjściowy
            Write(0);                       // UserType
            Write((ushort)0);
            TypInfo(typ);
            Wartosc(typ, v);
        }
    }

    //=========================================================================

    static class Parametry
    {
        /// <summary>
        /// Odczyt TYPE_INFO i wartości parametru RPC w postaci, w jakiej wysyła je SqlClient.
        /// </summary>
        public static object Wartosc(BinaryReader r)
        {
            byte typ = r.ReadByte();
            switch (typ)
            {
                case 0x26:                  // INTN
                case 0x68:                  // BITN
                case 0x6F:                  // DATETIMN
                    r.ReadByte();
                    int dl = r.ReadByte();
                    if (dl == 0) return DBNull.Value;
                    if (typ == 0x68) return r.ReadByte() != 0;
                    if (typ == 0x6F)
                        return new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() / 0.3);
                    return dl switch { 1 => (int)r.ReadByte(), 2 => (int)r.ReadInt16(), 4 => r.ReadInt32(), _ => (object)r.ReadInt64() };

                case 0xA7:                  // BIGVARCHAR
                case 0xE7:                  // NVARCHAR
                case 0xA5:                  // BIGVARBINARY
                case 0x23:                  // TEXT
                case 0x63:                  // NTEXT
                case 0x22:                  // IMAGE
                    bool dlugi = typ < 0x70;
                    int max = dlugi ? r.ReadInt32() : r.ReadUInt16();
                    bool binarny = typ == 0xA5 || typ == 0x22;
                    if (!binarny) r.ReadBytes(5);       // collation
                    byte[] dane = !dlugi && max == 0xFFFF ? Plp(r) : Krotka(r, dlugi);
                    if (dane == null) return DBNull.Value;
                    if (binarny) return dane;
                    return (typ == 0xA7 || typ == 0x23 ? Tokeny.Cp1250 : Encoding.Unicode).GetString(dane);

                // Parameter types other than these nine, such as decimal, float or
                // uniqueidentifier, fail here, while SQL Server accepts them.
                default:
                    throw new NotSupportedException("Nieobsługiwany typ parametru 0x" + typ.ToString("X2"));
            }
        }

        //---------------------------------------------------------------------

        static byte[] Krotka(BinaryReader r, bool dlugi)
        {
            // Długość na 2 bajtach, dla TEXT, NTEXT i IMAGE na 4; same jedynki to NULL
            int dl = dlugi ? r.ReadInt32() : r.ReadUInt16();
            return dl == -1 || (!dlugi && dl == 0xFFFF) ? null : r.ReadBytes(dl);
        }

        //---------------------------------------------------------------------

        static byte[] Plp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream dane = new MemoryStream();
            for (int kawalek; (kawalek = r.ReadInt32()) != 0; )
                dane.Write(r.ReadBytes(kawalek));
            return dane.ToArray();
        }
    }
}
