/*
 * NUnit tests that build and show a new MainForm before each test through Pomocnik.Okno and
 * dispose it afterwards, so each test gets its own window. The tests read private controls and
 * commands of the form by their field names through reflection, so renaming one of those fields
 * breaks the matching test at run time rather than at compile time. One test compares
 * MyApplication's title and GUID with the attributes of the assembly that defines it; another
 * answers the message box raised while dropping down the server list through Pomocnik.Komunikaty.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Windows.Forms;
using ApplicationEx;
using NUnit.Framework;

namespace RozszerzenieGT.Tests
{
    [TestFixture]
    public class OknoTests
    {
        private MainForm okno;

        [SetUp]
        public void Otworz()
        {
            okno = Pomocnik.Okno();
        }

        [TearDown]
        public void Zamknij()
        {
            // After the closing test the form is already disposed here; a second Dispose of a
            // component does nothing.
            okno.Dispose();
        }

        //---------------------------------------------------------------------

        [Test]
        public void MyApplicationCzytaAtrybutyWlasnegoZestawu()
        {
            Assembly zestaw = typeof(MyApplication).Assembly;
            Assert.AreEqual(((AssemblyTitleAttribute)zestaw.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title, MyApplication.Title());
            Assert.AreEqual(((GuidAttribute)zestaw.GetCustomAttributes(typeof(GuidAttribute), false)[0]).Value, MyApplication.GUID());
        }

        //---------------------------------------------------------------------

        [Test]
        public void OknoMaSwojeZasoby()
        {
            Assert.AreEqual(3, Pomocnik.Pole<ImageList>(okno, "imageList").Images.Count);
            Assert.IsNotNull(okno.Icon);
            StringAssert.StartsWith("insert into zst__Ewid (zst_Id, zst_Nazwa,",
                Pomocnik.Pole<SqlCommand>(okno, "cmd_zstEwidIns").CommandText);
        }

        //---------------------------------------------------------------------

        [Test]
        public void AutentykacjaWindowsWylaczaPolaLoginu()
        {
            CheckBox windows = Pomocnik.Pole<CheckBox>(okno, "checkBoxSQLServerAutentykacjaWindows");
            TextBox uzytkownik = Pomocnik.Pole<TextBox>(okno, "textBoxSqlServerUzytkownik");
            TextBox haslo = Pomocnik.Pole<TextBox>(okno, "textBoxSqlServerHaslo");

            windows.Checked = true;
            Assert.IsFalse(uzytkownik.Enabled);
            Assert.IsFalse(haslo.Enabled);

            windows.Checked = false;
            Assert.IsTrue(uzytkownik.Enabled);
            Assert.IsTrue(haslo.Enabled);
        }

        //---------------------------------------------------------------------

        [Test]
        public void ZamknijZamykaOkno()
        {
            Pomocnik.Pole<Button>(okno, "btnZamknij").PerformClick();
            Assert.IsTrue(okno.IsDisposed);
        }

        //---------------------------------------------------------------------

        [Test]
        public void ListaSerwerowPodMonoPokazujeBladIZostawiaNazwe()
        {
            ComboBox serwer = Pomocnik.Pole<ComboBox>(okno, "comboBoxSQLSeverNazwa");
            serwer.Text = "serwer-wpisany";

            // Dropping the list down is expected to raise exactly one message box, which
            // Komunikaty records and closes with OK, and the typed server name must survive it.
            List<string> teksty = Pomocnik.Komunikaty(delegate { serwer.DroppedDown = true; });

            Assert.AreEqual(1, teksty.Count);
            StringAssert.StartsWith("Pobranie listy serwerów nie powiodło się !", teksty[0]);
            Assert.AreEqual("serwer-wpisany", serwer.Text);
        }
    }
}
