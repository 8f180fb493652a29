/*
 * Drives the main window end to end against a local database server seeded with known companies
 * and warehouses. Each test gets a fresh window in setup, connects through the login fields, picks
 * a company in the combo box and then works the warehouse list, buttons and context menu. Message
 * boxes raised during an action are collected as text and returned by the helper, so tests assert
 * on them. Results written to the company database are read back through the psql command-line
 * client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace RozszerzenieGT.Tests
{
    /// <summary>
    /// Zadania, które rozmawiają z serwerem: stand-in SQL Servera z stubs/sqlserver, uruchomiony
    /// przez tests/run na 127.0.0.1 z danymi z seed.sql.
    /// </summary>
    [TestFixture]
    public class SerwerTests
    {
        /// <summary>
        /// Combo box items are name/database pairs; KeyValuePair compares by value, so these
        /// constants match items the window creates itself.
        /// </summary>
        private static readonly KeyValuePair<string, string> Firma1 = new KeyValuePair<string, string>("Hurtownia Żółw Sp. z o.o.", "firma1");
        private static readonly KeyValuePair<string, string> Firma2 = new KeyValuePair<string, string>("Sklep Nowak", "firma2");

        /// <summary>
        /// Set up again for every test by Otworz and disposed in Zamknij; the combo box and list
        /// view below are looked up from it by control name.
        /// </summary>
        private MainForm okno;
        private ComboBox podmiot;
        private ListView magazyny;

        [SetUp]
        public void Otworz()
        {
            okno = Pomocnik.Okno();
            podmiot = Pomocnik.Pole<ComboBox>(okno, "comboBoxPodmiot");
            magazyny = Pomocnik.Pole<ListView>(okno, "listViewMagazyny");
        }

        [TearDown]
        public void Zamknij()
        {
            okno.Dispose();
        }

        //---------------------------------------------------------------------

        private List<string> Polacz(string haslo)
        {
            // Server and user are fixed; only the password varies, so the same helper covers a
            // good and a bad login.
            Pomocnik.Pole<ComboBox>(okno, "comboBoxSQLSeverNazwa").Text = "127.0.0.1";
            Pomocnik.Pole<TextBox>(okno, "textBoxSqlServerUzytkownik").Text = "sa";
            Pomocnik.Pole<TextBox>(okno, "textBoxSqlServerHaslo").Text = haslo;
            // The click runs inside the message-collecting helper, so an empty list means the
            // connection raised no message box.
            return Pomocnik.Komunikaty(Pomocnik.Pole<Button>(okno, "btnPolacz").PerformClick);
        }

        //---------------------------------------------------------------------

        private void Kliknij(string pozycjaMenu)
        {
            Pomocnik.Pole<ToolStripMenuItem>(okno, pozycjaMenu).PerformClick();
        }

        //---------------------------------------------------------------------

        private bool[] Zaznaczone()
        {
            // Follows the list view's item order, so the arrays compared against it are indexed
            // like the rows.
            List<bool> wynik = new List<bool>();
            foreach (ListViewItem li in magazyny.Items)
                wynik.Add(li.Checked);
            return wynik.ToArray();
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Odczyt z bazy podmiotu psql-em, na loginie programu (wynik bez ostatniego końca linii).
        /// </summary>
        private static string Psql(string sql)
        {
            // The query sits inside double quotes on the command line, so it must not contain a
            // double quote itself; single-quoted literals such as 'zst__Ewid' pass through.
            ProcessStartInfo psi = new ProcessStartInfo("psql", "-h localhost -U sa -d firma1 -X -A -t -c \"" + sql + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.StandardOutputEncoding = Encoding.UTF8;
            // Passing the password through the environment keeps psql from prompting, which would
            // block ReadToEnd.
            psi.EnvironmentVariables["PGPASSWORD"] = "haslo";
            psi.EnvironmentVariables["PGCLIENTENCODING"] = "UTF8";
            using (Process psql = Process.Start(psi))
            {
                // Output is read fully before WaitForExit so a large result cannot fill the pipe
                // and stall the child process.
                string wynik = psql.StandardOutput.ReadToEnd();
                psql.WaitForExit();
                Assert.AreEqual(0, psql.ExitCode, sql);
                // With -A and -t each row comes back as fields joined by '|' and ended by a
                // newline; dropping that final newline lets single values be compared directly.
                // Empty output has length 0, and the Substring call then throws.
                return wynik.Substring(0, wynik.Length - 1);
            }
        }

        //---------------------------------------------------------------------

        [Test]
        public void PolaczListujePodmiotyIPomijaInneBazy()
        {
            CollectionAssert.IsEmpty(Polacz("haslo"));
            // Setting SelectedItem works with a newly created pair for the same reason.
            CollectionAssert.AreEqual(new object[] { Firma1, Firma2 }, podmiot.Items);
        }

        //---------------------------------------------------------------------

        [Test]
        public void PolaczZBlednymHaslemPokazujeBladProgramu()
        {
            List<string> teksty = Polacz("zle");

            Assert.AreEqual(1, teksty.Count);
            StringAssert.StartsWith("Pobranie listy podmiotów nie powiodło się !" + Environment.NewLine
                + "Nieudane połączenie z bazą danych !", teksty[0]);
            Assert.AreEqual(0, podmiot.Items.Count);
        }

        //---------------------------------------------------------------------

        [Test]
        public void WyborPodmiotuListujeAktywneMagazynyZaznaczone()
        {
            Polacz("haslo");
            podmiot.SelectedItem = Firma1;

            Assert.AreEqual(3, magazyny.Items.Count);
            string[] wiersze = new string[3];
            for (int i = 0; i < 3; i++)
            {
                ListViewItem li = magazyny.Items[i];
                Assert.IsTrue(li.Checked);
                // Tag carries the warehouse id, and SubItems[0] is the item's own text, the
                // symbol. The id 3 row has symbol "A]B", which the generated SQL must escape.
                wiersze[i] = li.Tag + "|" + li.SubItems[0].Text + "|" + li.SubItems[1].Text + "|" + li.SubItems[2].Text;
            }
            CollectionAssert.AreEqual(new[] { "1|MAG|Magazyn główny|ü", "3|A]B|Magazyn przy sklepie|", "7|HUR|Hurtownia|" }, wiersze);
            Assert.IsTrue(Pomocnik.Pole<Button>(okno, "btnZstKopiuj").Enabled);
            Assert.IsTrue(Pomocnik.Pole<Button>(okno, "btnZstInstaluj").Enabled);
        }

        //---------------------------------------------------------------------

        [Test]
        public void ZaznaczeniaMagazynowSterujaAkcjami()
        {
            Polacz("haslo");
            podmiot.SelectedItem = Firma1;
            ContextMenuStrip menu = Pomocnik.Pole<ContextMenuStrip>(okno, "contextMenuMagazyny");

            Kliknij("menuItemOdznaczWszystko");
            // Set on the window's main fields, so later asserts see the warehouses the chosen
            // company has.
            CollectionAssert.AreEqual(new[] { false, false, false }, Zaznaczone());
            Assert.IsFalse(Pomocnik.Pole<Button>(okno, "btnZstKopiuj").Enabled);
            Assert.IsFalse(Pomocnik.Pole<Button>(okno, "btnZstInstaluj").Enabled);
            // Opened at a point inside the list before its items are read, and closed again before
            // the next step changes any check box.
            menu.Show(magazyny, new Point(5, 5));
            Assert.IsFalse(Pomocnik.Pole<ToolStripMenuItem>(okno, "toolStripZstKopiuj").Enabled);
            Assert.IsFalse(Pomocnik.Pole<ToolStripMenuItem>(okno, "toolStripZstInstaluj").Enabled);
            menu.Close();

            magazyny.Items[1].Checked = true;
            Kliknij("menuItemOdwrocZaznaczenie");
            // Only row 1 was checked before inverting, so [false, true, false] becomes [true,
            // false, true]. With two rows checked, copy and install are enabled again.
            CollectionAssert.AreEqual(new[] { true, false, true }, Zaznaczone());
            Assert.IsTrue(Pomocnik.Pole<Button>(okno, "btnZstKopiuj").Enabled);
            menu.Show(magazyny, new Point(5, 5));
            Assert.IsTrue(Pomocnik.Pole<ToolStripMenuItem>(okno, "toolStripZstInstaluj").Enabled);
            menu.Close();

            Kliknij("menuItemZaznaczWszystko");
            CollectionAssert.AreEqual(new[] { true, true, true }, Zaznaczone());
        }

        //---------------------------------------------------------------------

        [Test]
        public void KopiujWkladaZestawienieDoSchowka()
        {
            Polacz("haslo");
            podmiot.SelectedItem = Firma1;
            // Row 2 (id 7) is unchecked, leaving ids 1 and 3. Each becomes a join alias and a
            // st_MagId filter, and the sum column adds just those two stock columns.
            magazyny.Items[2].Checked = false;

            List<string> teksty = Pomocnik.Komunikaty(delegate { Kliknij("toolStripZstKopiuj"); });

            string[] linie = {
                "select [tw_Symbol] [Symbol]",
                ",[tw_Nazwa] [Nazwa]",
                ",[tw_JednMiary] [J.m.]",
                ",[1].st_Stan [MAG]",
                ",[3].st_Stan [A]]B]",
                ",[1].st_Stan + [3].st_Stan [Razem]",
                "from tw__Towar",
                "join tw_Stan [1] on tw_Id = [1].st_TowId and [1].st_MagId = 1",
                "join tw_Stan [3] on tw_Id = [3].st_TowId and [3].st_MagId = 3",
                "where tw_Usuniety = 0",
                "and tw_Zablokowany = 0",
                "" };
            // The empty last entry makes the joined text end with a newline, so the copied SQL
            // must end with one too.
            Assert.AreEqual(string.Join(Environment.NewLine, linie), Clipboard.GetText());
            Assert.AreEqual(1, teksty.Count);
            StringAssert.StartsWith("Zestawienie SQL zostało skopiowane do schowka !", teksty[0]);

            // Bez sumy stanów nie ma kolumny Razem
            Pomocnik.Pole<CheckBox>(okno, "checkBoxMagSumaWybranych").Checked = false;
            Pomocnik.Komunikaty(Pomocnik.Pole<Button>(okno, "btnZstKopiuj").PerformClick);
            // Nulling the sum line and filtering out nulls gives the same query without that one
            // column, everything else unchanged.
            linie[5] = null;
            Assert.AreEqual(string.Join(Environment.NewLine, Array.FindAll(linie, l => l != null)), Clipboard.GetText());
        }

        //---------------------------------------------------------------------

        [Test]
        public void InstalujZapisujeZestawienieWBaziePodmiotu()
        {
            Polacz("haslo");
            podmiot.SelectedItem = Firma1;
            magazyny.Items[2].Checked = false;
            // The copy fills the clipboard, which is later compared with the text stored in the
            // database.
            Pomocnik.Komunikaty(Pomocnik.Pole<Button>(okno, "btnZstKopiuj").PerformClick);
            // Read before installing; the new row is expected to take this next identifier as its
            // zst_Id.
            string id = Psql("select ide_Nastepny from gt_Identyfikator where ide_Tabela = 'zst__Ewid'");

            // Yes answers the confirmation box, so the install goes on and its success message
            // follows as the second text.
            List<string> teksty = Pomocnik.Komunikaty(Pomocnik.Pole<Button>(okno, "btnZstInstaluj").PerformClick, DialogResult.Yes);

            Assert.AreEqual(2, teksty.Count);
            StringAssert.StartsWith("Czy na pewno chcesz zainstalować zestawienie SQL w programie ?", teksty[0]);
            StringAssert.StartsWith("Zestawienie SQL zostało zainstalowane w programie.", teksty[1]);
            // psql joins the selected columns with '|', and a boolean comes back as t.
            Assert.AreEqual("Multistany dla Subiekta GT|Dostarczone przez firmę MivoFen Jan Nowak - www.MivoFen.example|1|1|t",
                Psql("select zst_Nazwa, zst_Opis, zst_Typ, zst_ProgFlagi, zst_User from zst__Ewid where zst_Id = " + id));
            Assert.AreEqual(Clipboard.GetText(), Psql("select zst_Tresc from zst__Ewid where zst_Id = " + id));
        }

        //---------------------------------------------------------------------

        [Test]
        public void InstalujBezPotwierdzeniaNicNieZapisuje()
        {
            Polacz("haslo");
            podmiot.SelectedItem = Firma1;
            // The cross join's row count and the maximum next-identifier change if a row is added
            // or an identifier is used up, so one string covers both.
            string przed = Psql("select count(*), max(ide_Nastepny) from zst__Ewid, gt_Identyfikator");

            // No answers the confirmation, so only that one question box appears.
            List<string> teksty = Pomocnik.Komunikaty(delegate { Kliknij("toolStripZstInstaluj"); }, DialogResult.No);

            Assert.AreEqual(1, teksty.Count);
            Assert.AreEqual(przed, Psql("select count(*), max(ide_Nastepny) from zst__Ewid, gt_Identyfikator"));
        }

        //---------------------------------------------------------------------

        [Test]
        public void PlikStartowyWypelniaLoginIWybieraPodmiot()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "InsERT", "InsERT GT");
            string plik = Path.Combine(folder, "Subiekt.xml");
            // The {0} placeholder fills the encrypted attribute. The login element holds user and
            // password separated by a backslash, and the database element names the company to
            // preselect.
            const string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><cfg><startup><sql_server>127.0.0.1</sql_server>"
                + "<auth_mode>SQL</auth_mode><sql_login encrypted=\"{0}\">sa\\haslo</sql_login><database>firma2</database></startup></cfg>";
            Directory.CreateDirectory(folder);
            try
            {
                // Zaszyfrowane hasło nie trafia do pola
                File.WriteAllText(plik, string.Format(xml, 1));
                // Built separately so the window under test is created only after the file is
                // rewritten with encrypted="0".
                using (MainForm zaszyfrowane = Pomocnik.Okno())
                {
                    Assert.AreEqual("sa", Pomocnik.Pole<TextBox>(zaszyfrowane, "textBoxSqlServerUzytkownik").Text);
                    Assert.AreEqual("", Pomocnik.Pole<TextBox>(zaszyfrowane, "textBoxSqlServerHaslo").Text);
                }

                File.WriteAllText(plik, string.Format(xml, 0));
                // Otworz replaces the fields, so the later asserts and Polacz-style clicks act on
                // the window that read the unencrypted file; TearDown then disposes that one.
                okno.Dispose();
                Otworz();
                Assert.AreEqual("127.0.0.1", Pomocnik.Pole<ComboBox>(okno, "comboBoxSQLSeverNazwa").Text);
                Assert.IsFalse(Pomocnik.Pole<CheckBox>(okno, "checkBoxSQLServerAutentykacjaWindows").Checked);
                Assert.AreEqual("haslo", Pomocnik.Pole<TextBox>(okno, "textBoxSqlServerHaslo").Text);

                CollectionAssert.IsEmpty(Pomocnik.Komunikaty(Pomocnik.Pole<Button>(okno, "btnPolacz").PerformClick));
                // The database named in the file picks the second company after connecting, and
                // its two warehouses fill the list.
                Assert.AreEqual(Firma2, podmiot.SelectedItem);
                Assert.AreEqual(2, magazyny.Items.Count);
            }
            finally
            {
                // Deletes the folder's parent with all its contents, so the startup file is gone
                // before the next test opens a window.
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
