/*
 * Builds a dialog that connects to SQL Server and lists the databases marked as company databases.
 * For the chosen company it loads the active warehouses and generates a SELECT statement with one
 * stock column per checked warehouse, plus an optional sum. The constructor pre-fills the server,
 * authentication and login from Subiekt.xml under the common application data folder, and
 * remembers the configured database. The Connect button fills the company combo and preselects
 * that remembered database. Choosing a company reloads the warehouses, and checking warehouses
 * enables Copy and Install. Copy puts the SQL on the clipboard; Install reserves an id through
 * cmd_spIdentyfikator and inserts the SQL through cmd_zstEwidIns. Every connection is opened fresh
 * from the current control values through ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RozszerzenieGT
{
    public class MainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxSQLServer;
        private System.Windows.Forms.Label labelSqlServerNazwa;
        private System.Windows.Forms.ComboBox comboBoxSQLSeverNazwa;
        private System.Windows.Forms.CheckBox checkBoxSQLServerAutentykacjaWindows;
        private System.Windows.Forms.Label labelSqlServerUzytkownik;
        private System.Windows.Forms.TextBox textBoxSqlServerUzytkownik;
        private System.Windows.Forms.TextBox textBoxSqlServerHaslo;
        private System.Windows.Forms.Label labelSqlServerHaslo;
        private System.Windows.Forms.GroupBox groupBoxPodmiot;
        private System.Windows.Forms.ComboBox comboBoxPodmiot;
        private System.Windows.Forms.Label labelPodmiotNazwa;
        private System.Windows.Forms.GroupBox groupBoxMagazyn;
        private System.Windows.Forms.ListView listViewMagazyny;
        private System.Windows.Forms.ColumnHeader mag_Symbol;
        private System.Windows.Forms.ColumnHeader mag_Nazwa;
        private System.Windows.Forms.ColumnHeader mag_Glowny;
        private System.Windows.Forms.Button btnPolacz;
        private System.Windows.Forms.Button btnZstKopiuj;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.CheckBox checkBoxMagSumaWybranych;
        private System.Windows.Forms.Button btnZstInstaluj;
        private System.Windows.Forms.ContextMenuStrip contextMenuMagazyny;
        /// <summary>
        /// Connection created in the designer, where both commands are bound to it; InsertIdent and
        /// ZstInstaluj rebind the commands to their own open connection before executing.
        /// </summary>
        private SqlConnection connection;
        private SqlCommand cmd_spIdentyfikator;
        /// <summary>
        /// Insert command whose text is loaded from the form resources; ZstInstaluj sets all
        /// thirteen of its parameters before each execution.
        /// </summary>
        private SqlCommand cmd_zstEwidIns;
        private ToolStripMenuItem toolStripZstKopiuj;
        private ToolStripMenuItem toolStripZstInstaluj;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem menuItemZaznaczWszystko;
        private ToolStripMenuItem menuItemOdznaczWszystko;
        private ToolStripMenuItem menuItemOdwrocZaznaczenie;
        private Button btnZamknij;

        /// <summary>
        /// Baza podmiotu wczytana z pliku konfiguracji instancji startowej Subiekta GT.
        /// </summary>
        private KeyValuePair<string, string> _podmiotBazaXml = new KeyValuePair<string, string>("", "");

        /// <summary>
        /// Czcionka znacznika magazynu głównego; jedna na okno, zwalniana z oknem.
        /// </summary>
        private Font fontWingdings = new Font("Wingdings", 10.5f);

        //---------------------------------------------------------------------

        public MainForm()
        { 
            // Must run first, because the rest of the constructor writes the values read from the
            // XML into these controls.
            InitializeComponent();

            // Ścieżka do pliku Subiekt.xml
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The folder comes from CommonApplicationData, so the same Subiekt.xml is read for
            // every Windows user on the machine.
            string gtFolder = dataFolder + @"\InsERT\InsERT GT";
            string gtStartupFile = gtFolder + @"\Subiekt.xml";

            // Odczyt informacji z pliku Subiekt.xml (o nazwie serwera i nazwie instancji SQL)
            if (File.Exists(gtStartupFile))
            {
                // If the file is missing, nothing is read and every field keeps its designer
                // default.
                XmlTextReader xmlReader = new XmlTextReader(gtStartupFile);         // wczytaj plik xml
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                xmlReader.DtdProcessing = DtdProcessing.Ignore;
                // With DTDs ignored and no resolver, the reader does not fetch anything referenced
                // from outside the file.
                xmlReader.XmlResolver = null;

                // Both cfg and its nested startup element must exist; otherwise the whole block is
                // skipped and the reader is only closed.
                if (xmlReader.ReadToDescendant("cfg") && xmlReader.ReadToDescendant("startup"))
                {
                    // Odczyt ustawień serwera
                    if (xmlReader.ReadToFollowing("sql_server"))
                    {
                        // ReadStartElement steps past the opening tag, so HasValue is true only
                        // when text follows; an empty element leaves the server name unchanged.
                        xmlReader.ReadStartElement("sql_server");
                        if (xmlReader.HasValue)
                        {
                            comboBoxSQLSeverNazwa.Text = xmlReader.ReadContentAsString();   // nazwa serwera
                        }
                    }

                    // Odczyt typu autentykacji
                    bool auth_OSAuthentication = true;
                    // ReadToFollowing only scans forward, so the elements must appear in the order
                    // sql_server, auth_mode, sql_login, database; one placed earlier than its
                    // predecessor is not found.
                    if (xmlReader.ReadToFollowing("auth_mode"))
                    {
                        xmlReader.ReadStartElement("auth_mode");
                        if(xmlReader.HasValue)
                        {
                            // Any text other than "WINDOWS" selects SQL login. Setting Checked
                            // raises CheckedChanged, which enables or disables the login fields.
                            // When auth_mode is absent, the local flag stays true and the login
                            // block below is skipped.
                            auth_OSAuthentication = xmlReader.ReadContentAsString() == "WINDOWS";
                            checkBoxSQLServerAutentykacjaWindows.Checked = auth_OSAuthentication;
                        }
                    }

                    // Odczyt danych autentykacji SQL
                    if (!auth_OSAuthentication)
                    {
                        if (xmlReader.ReadToFollowing("sql_login"))
                        {
                            // Odczyt zaszyfrowania danych SQL Login
                            bool sqlLogin_Encrypted = xmlReader.GetAttribute("encrypted") == "1";

                            xmlReader.ReadStartElement("sql_login");
                            if(xmlReader.HasValue)
                            {
                                // The element text is split on a backslash, so "user\secret" gives
                                // the user "user" and the password "secret"; text without a
                                // backslash gives only the user.
                                string[] userLoginPassword = xmlReader.ReadContentAsString().Split('\\');
                                if (userLoginPassword.Length > 0)
                                {
                                    textBoxSqlServerUzytkownik.Text = userLoginPassword[0];

                                    // When encrypted is "1", only the user name is taken and the
                                    // password box stays empty.
                                    if (userLoginPassword.Length > 1 && !sqlLogin_Encrypted)
                                        textBoxSqlServerHaslo.Text = userLoginPassword[1];
                                }
                            }
                        }
                    }

                    // Określenie bazy podmiotu z pliku XML
                    if (xmlReader.ReadToFollowing("database"))
                    {
                        xmlReader.ReadStartElement("database");
                        if (xmlReader.HasValue)
                        {
                            // This text becomes the Value of _podmiotBazaXml, which
                            // btnPodlacz_Click later matches against the combo items.
                            string bazaXml = xmlReader.ReadContentAsString();   // baza danych

                            // Any failure here (connecting, querying or converting) is swallowed,
                            // leaving _podmiotBazaXml as the empty pair and the form still usable.
                            try
                            {
                                // Uses the values just written into the controls, so the XML
                                // settings apply even before the user edits anything.
                                string connectionString = ConnectionString(comboBoxSQLSeverNazwa.Text, checkBoxSQLServerAutentykacjaWindows.Checked,
                                    textBoxSqlServerUzytkownik.Text, textBoxSqlServerHaslo.Text, bazaXml);

                                using (SqlConnection connection = new SqlConnection(connectionString))
                                {
                                    connection.Open();

                                    // The query returns a row only when the database carries the
                                    // marker property; otherwise ExecuteScalar returns null and
                                    // nothing is remembered.
                                    using (SqlCommand cmd_bazaInsert = CreateCmdBazaInsert(connection))
                                    {
                                        // Odczyt nazwy podmiotu
                                        object nazwaPodmiotu = cmd_bazaInsert.ExecuteScalar();

                                        // Dodanie nazwy podmiotu
                                        if (nazwaPodmiotu != null)
                                        {
                                            // Same key/value shape as the combo items (display
                                            // name, database name); KeyValuePair is a struct that
                                            // compares field by field, so the later SelectedItem
                                            // assignment can find the equal item.
                                            _podmiotBazaXml = new KeyValuePair<string, string>(Convert.ToString(nazwaPodmiotu), bazaXml);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // Reached only when no exception escapes the parsing above; the database step has
                // its own catch.
                xmlReader.Close(); // zamknij plik xml
            }
        }

        //---------------------------------------------------------------------

        public static List<string> SqlListServers()
        {
            // Each entry is a Data Source string ready for the server combo.
            List<string> result = new List<string>();

            // SqlDataSourceEnumerator queries the network for visible SQL Server instances, so the
            // call can take several seconds and may miss servers that do not answer.
            using (DataTable table = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources())
            {
                foreach (DataRow row in table.Rows)
                {
                    // A default instance yields just the server name, e.g. "HOST"; a named one
                    // yields "HOST\INST".
                    if (row.IsNull("InstanceName"))
                    {
                        result.Add(row["ServerName"].ToString());
                    }
                    else
                    {
                        result.Add(row["ServerName"].ToString() + @"\" + row["InstanceName"].ToString());
                    }
                }
            }

            return result;
        }

        //---------------------------------------------------------------------

        private void comboBoxSQLSeverNazwa_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt every time the dropdown opens, so newly started servers appear
            // without restarting.
            ComboBox obj = (ComboBox)sender;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    // Enumeration runs before Items.Clear, so if it throws, the previous items
                    // stay and only the error box is shown.
                    List<string> sqlListServers = SqlListServers();

                    obj.BeginUpdate();
                    obj.Items.Clear();
                    try
                    {
                        foreach (string sqlServer in sqlListServers)
                        {
                            obj.Items.Add(sqlServer);
                        }
                    }
                    finally
                    {
                        // EndUpdate in finally keeps the combo from staying frozen if adding an
                        // item fails.
                        obj.EndUpdate();
                    }
                }
                finally
                {
                    // Restores the cursor on both success and failure, before the error box
                    // appears.
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Pobranie listy serwerów nie powiodło się !"
                    + Environment.NewLine + ex.Message;

                MessageBox.Show(errMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //---------------------------------------------------------------------

        private void checkBoxSQLServerAutentykacjaWindows_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox obj = (CheckBox)sender;

            // The login fields are only disabled, not cleared, so their text still goes into every
            // connection string.
            labelSqlServerUzytkownik.Enabled = !obj.Checked;
            textBoxSqlServerUzytkownik.Enabled = !obj.Checked;
            
            labelSqlServerHaslo.Enabled = !obj.Checked;
            textBoxSqlServerHaslo.Enabled = !obj.Checked;
        }

        //---------------------------------------------------------------------

        private string ConnectionString(string dataSource, bool integratedSecurity,
            string userID, string password, string initialCatalog)
        {
            // Every connection in the form is built here from the raw control values, so a change
            // of server or login takes effect on the next operation.
            SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
            // MARS is required: btnPodlacz_Click runs cmd_bazaInsert on the same connection while
            // readerBaz is still open.
            cs.MultipleActiveResultSets = true;
            cs.DataSource = dataSource;
            cs.IntegratedSecurity = integratedSecurity;
            cs.UserID = userID;
            cs.Password = password;
            // An empty catalog, as passed by btnPodlacz_Click, connects to the login's default
            // database.
            cs.InitialCatalog = initialCatalog;
            cs.PersistSecurityInfo = true;

            return cs.ConnectionString;
        }

        //---------------------------------------------------------------------

        private SqlCommand CreateCmdListaBaz(SqlConnection connection)
        {
            SqlCommand cmd = connection.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            // Skips the four system databases and those not ONLINE, so ChangeDatabase below is
            // only tried on databases that can be opened.
            cmd.CommandText =
                @"select name 
                  from master.dbo.sysdatabases
                  where name not in ('master', 'tempdb', 'model', 'msdb') 
                  and databasepropertyex(name, 'status') = 'ONLINE'";
            cmd.Prepare();

            return cmd;
        }

        //---------------------------------------------------------------------

        private SqlCommand CreateCmdBazaInsert(SqlConnection connection)
        {
            SqlCommand cmd = connection.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            // The inner select runs only when 'inspdm' equals 'true'; otherwise no result set
            // comes back and ExecuteScalar returns null. The 'nazwa' value is a sql_variant, so
            // callers convert it with Convert.ToString.
            cmd.CommandText = @"if Exists(select value from sys.extended_properties where class_desc = 'DATABASE' and name = 'inspdm' and value = 'true')
                    select value from sys.extended_properties where class_desc = 'DATABASE' and name = 'nazwa'";
            // Prepare is called once per command, and the command is reused for every database on
            // the same connection.
            cmd.Prepare();

            return cmd;
        }

        //---------------------------------------------------------------------

        private void btnPodlacz_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Zmazanie listy podmiotów
                object podmiotSelectedItem = comboBoxPodmiot.SelectedItem;
                comboBoxPodmiot.BeginUpdate();

                // Clearing the selection raises SelectedIndexChanged, which empties the warehouse
                // list and disables Copy and Install until a company is chosen again.
                comboBoxPodmiot.SelectedItem = null;
                comboBoxPodmiot.Items.Clear();

                try
                {
                    // Połączenie z serwerem mastera
                    string connectionString = ConnectionString(comboBoxSQLSeverNazwa.Text, checkBoxSQLServerAutentykacjaWindows.Checked,
                        textBoxSqlServerUzytkownik.Text, textBoxSqlServerHaslo.Text, "");

                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        // Połączenie z serwerem SQL
                        try
                        {
                            connection.Open();
                        }
                        catch (Exception ex)
                        {
                            // The error is wrapped and rethrown, so the outer catch shows one
                            // combined message.
                            throw new Exception("Nieudane połączenie z bazą danych !" 
                                + Environment.NewLine
                                + ex.Message);
                        }

                        using (SqlCommand cmd_listaBaz = CreateCmdListaBaz(connection))
                        using (SqlCommand cmd_bazaInsert = CreateCmdBazaInsert(connection))
                        {
                            // Pobranie listy podmiotów z serwera
                            using (SqlDataReader readerBaz = cmd_listaBaz.ExecuteReader())
                            while (readerBaz.Read())
                            {
                                string name = readerBaz["name"].ToString();
                                try
                                {
                                    // A database the login cannot enter is skipped, and the loop
                                    // moves to the next name.
                                    connection.ChangeDatabase(name);
                                }
                                catch
                                {
                                    continue;
                                }

                                // Odczyt nazwy podmiotu
                                object nazwaPodmiotu = cmd_bazaInsert.ExecuteScalar();

                                // Dodanie nazwy podmiotu
                                if (nazwaPodmiotu != null)
                                {
                                    // Key is shown in the combo through DisplayMember; Value, the
                                    // database name, is what PobierzMagazyny and ZstInstaluj
                                    // connect to.
                                    KeyValuePair<string, string> nazwaBaza = new KeyValuePair<string, string>(Convert.ToString(nazwaPodmiotu), name);
                                    comboBoxPodmiot.Items.Add(nazwaBaza);
                                }
                            }
                        }

                        // Odtworzenie zaznaczenia i ewentualne ustawienie podmiotu z pliku konfiguracji
                        comboBoxPodmiot.SelectedItem = podmiotSelectedItem;
                        // If the earlier selection is gone, the database from Subiekt.xml is
                        // tried; if neither matches, nothing is selected and the warehouse list
                        // stays empty.
                        if(comboBoxPodmiot.SelectedItem == null)
                            comboBoxPodmiot.SelectedItem = _podmiotBazaXml;
                    }
                }
                finally
                {
                    // EndUpdate sits in finally, so the combo is released even when the connection
                    // fails.
                    comboBoxPodmiot.EndUpdate();
                    Cursor.Current = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Pobranie listy podmiotów nie powiodło się !"
                    + Environment.NewLine
                    + ex.Message;

                MessageBox.Show(errMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //---------------------------------------------------------------------

        private void comboBoxPodmiot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Warehouses are reloaded first, so the button state is then computed from the new
            // list.
            PobierzMagazyny();
            ZstGenerujUpdate();
        }

        //---------------------------------------------------------------------

        private void PobierzMagazyny()
        {
            try
            {
                listViewMagazyny.BeginUpdate();
                // Both lists are cleared even when no company is selected, so a null selection
                // leaves an empty warehouse list.
                listViewMagazyny.SelectedItems.Clear();
                listViewMagazyny.Items.Clear();

                try
                {
                    if (comboBoxPodmiot.SelectedItem != null)
                    {
                        KeyValuePair<string, string> nazwaBaza = (KeyValuePair<string, string>)comboBoxPodmiot.SelectedItem;
                        // Reads the server and login from the controls now, not the ones used when
                        // the company list was built.
                        string connectionString = ConnectionString(comboBoxSQLSeverNazwa.Text, checkBoxSQLServerAutentykacjaWindows.Checked,
                            textBoxSqlServerUzytkownik.Text, textBoxSqlServerHaslo.Text, nazwaBaza.Value);

                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            // Połączenie z serwerem SQL
                            try
                            {
                                connection.Open();
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Nieudane połączenie z bazą danych." + Environment.NewLine
                                    + ex.Message);
                            }

                            using (SqlCommand cmd = connection.CreateCommand())
                            {
                                cmd.CommandType = System.Data.CommandType.Text;
                                // Only warehouses with mag_Status = 1 are listed.
                                cmd.CommandText =
                                    @"select mag_Id
                                        ,mag_Symbol
                                        ,mag_Nazwa
                                        ,mag_Glowny
                                from sl_Magazyn
                                where mag_Status = 1";

                                // Odczyt informacji o magazynach na serwerze
                                using (SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Cechy magazynu
                                        bool mag_Glowny = Convert.ToBoolean(reader["mag_Glowny"]);

                                        // Dodanie pozycji do listy magazynów
                                        ListViewItem li = new ListViewItem(reader["mag_Symbol"].ToString());
                                        // Without this, the list item's own style would override
                                        // the font set on the third subitem below.
                                        li.UseItemStyleForSubItems = false;

                                        // ZstGenerujSql finds the symbol through the name of the
                                        // first subitem. Under Mono ListViewItem.Name is not that
                                        // name, so the first subitem is named as well.
                                        li.Name = "mag_Symbol";
                                        li.SubItems[0].Name = li.Name;
                                        // Every loaded warehouse starts checked; each assignment
                                        // raises ItemChecked, which enables Copy and Install.
                                        li.Checked = true;
                                        // The id is kept boxed in Tag; ZstGenerujSql unboxes it
                                        // with (int), so mag_Id must come back as an int.
                                        li.Tag = reader["mag_Id"];

                                        ListViewItem.ListViewSubItem si = li.SubItems.Add(reader["mag_Nazwa"].ToString());
                                        si.Name = "mag_Nazwa";

                                        // The main warehouse gets a one-character marker drawn in
                                        // the Wingdings font; the others get an empty cell.
                                        si = li.SubItems.Add(mag_Glowny ? "ü" : "");
                                        si.Name = "mag_Glowny";
                                        si.Font = fontWingdings;

                                        listViewMagazyny.Items.Add(li);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // In finally, so the list redraws even after an error, which is then shown
                    // below.
                    listViewMagazyny.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Pobranie listy magazynów nie powiodło."
                    + Environment.NewLine + ex.Message;

                MessageBox.Show(errMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //---------------------------------------------------------------------

        private void listViewMagazyn_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ZstGenerujUpdate();
        }

        //---------------------------------------------------------------------

        private void ZstGenerujUpdate()
        {
            // With no checked warehouse the generated SQL would have no stock columns, so both
            // buttons are disabled; they also start disabled in the designer.
            bool magCheckedIsActive = listViewMagazyny.CheckedItems.Count > 0;

            btnZstKopiuj.Enabled = magCheckedIsActive;
            btnZstInstaluj.Enabled = magCheckedIsActive;
        }

        //---------------------------------------------------------------------

        private void contextMenuMagazyny_Opening(object sender, CancelEventArgs e)
        {
            // The menu items are not updated by ItemChecked, so their state is recomputed each
            // time the menu opens.
            bool magCheckedIsActive = listViewMagazyny.CheckedItems.Count > 0;

            toolStripZstKopiuj.Enabled = magCheckedIsActive;
            toolStripZstInstaluj.Enabled = magCheckedIsActive;
        }

        //---------------------------------------------------------------------

        private void toolStripZstKopiuj_Click(object sender, EventArgs e)
        {
            ZstKopiuj();
        }

        //---------------------------------------------------------------------

        private void toolStripZstInstaluj_Click(object sender, EventArgs e)
        {
            ZstInstaluj();
        }

        //---------------------------------------------------------------------

        private void menuItemZaznaczWszystko_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listViewMagazyny.Items)
            {
                // Each change raises ItemChecked, so the buttons follow the new state.
                li.Checked = true;
            }
        }

        //---------------------------------------------------------------------

        private void menuItemOdznaczWszystko_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listViewMagazyny.Items)
            {
                li.Checked = false;
            }
        }

        //---------------------------------------------------------------------

        private void menuItemOdwrocZaznaczenie_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in listViewMagazyny.Items)
            {
                // Flips each item on its own, so three checked out of five become two checked.
                li.Checked = !li.Checked;
            }
        }

        //---------------------------------------------------------------------

        private void btnZstKopiuj_Click(object sender, EventArgs e)
        {
            ZstKopiuj();
        }

        //---------------------------------------------------------------------

        private void ZstKopiuj()
        {
            string infoMsg;

            // Reflects the current check marks and the sum checkbox at the moment of the click.
            string zstSql = ZstGenerujSql();
            Clipboard.SetText(zstSql);

            infoMsg = "";
            infoMsg += "Zestawienie SQL zostało skopiowane do schowka !" + Environment.NewLine;
            infoMsg += Environment.NewLine;
            infoMsg += "Możesz je wkleić w danych zestawienia SQL za pomocą skrótu klawiszowego Ctrl+V.";

            MessageBox.Show(infoMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        //---------------------------------------------------------------------

        private void btnZstInstaluj_Click(object sender, EventArgs e)
        {
            ZstInstaluj();
        }

        //---------------------------------------------------------------------

        private void ZstInstaluj()
        {
            string infoMsg;

            // Komunikat potwierdzający
            infoMsg = "Czy na pewno chcesz zainstalować zestawienie SQL w programie ?";
            // Button2 makes No the default, so pressing Enter cancels the install.
            var dr = MessageBox.Show(infoMsg, this.Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (dr == DialogResult.No) 
                return;

            // Unboxes the selected pair; the buttons and menu leading here are enabled only while
            // warehouses are checked, which requires a selected company.
            KeyValuePair<string, string> nazwaBaza = (KeyValuePair<string, string>)comboBoxPodmiot.SelectedItem;
            string connectionString = ConnectionString(comboBoxSQLSeverNazwa.Text,
                checkBoxSQLServerAutentykacjaWindows.Checked, textBoxSqlServerUzytkownik.Text, 
                textBoxSqlServerHaslo.Text, nazwaBaza.Value);

            try
            {
                string nazwa;

                // Połączenie do bazy
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    // Połączenie z serwerem SQL
                    try
                    {
                        connection.Open();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Nieudane połączenie z bazą danych."
                            + Environment.NewLine
                            + ex.Message);
                    }

                    // Utworzenie nowego identyfikatora
                    int id = InsertIdent("zst__Ewid", connection);

                    // Definicja zestawienia
                    cmd_zstEwidIns.Parameters["@zst_Id"].Value = id;

                    nazwa = "Multistany dla Subiekta GT";
                    cmd_zstEwidIns.Parameters["@zst_Nazwa"].Value = nazwa;

                    string zst_Opis = "Dostarczone przez firmę MivoFen Jan Nowak - www.MivoFen.example";
                    cmd_zstEwidIns.Parameters["@zst_Opis"].Value = zst_Opis;

                    cmd_zstEwidIns.Parameters["@zst_Typ"].Value = 1;            // zwykłe
                    cmd_zstEwidIns.Parameters["@zst_ProgFlagi"].Value = 1;      // widok dostępny
                    cmd_zstEwidIns.Parameters["@zst_User"].Value = 1;           // udostępnione dla operatora

                    string trescTekst = ZstGenerujSql();
                    cmd_zstEwidIns.Parameters["@zst_Tresc"].Value = trescTekst;

                    // Text columns get empty strings, while the category, last-use date, icon and
                    // binary columns get DBNull.
                    cmd_zstEwidIns.Parameters["@zst_Dll"].Value = "";
                    cmd_zstEwidIns.Parameters["@zst_ProgId"].Value = "";
                    cmd_zstEwidIns.Parameters["@zst_IdKategorii"].Value = DBNull.Value;
                    cmd_zstEwidIns.Parameters["@zst_DataUzycia"].Value = DBNull.Value;
                    cmd_zstEwidIns.Parameters["@zst_Ikona"].Value = DBNull.Value;
                    cmd_zstEwidIns.Parameters["@zst_TrescDefiniowalne"].Value = DBNull.Value;

                    try
                    {
                        // The command was bound to the designer connection, which is never opened,
                        // so it must be pointed at this one.
                        cmd_zstEwidIns.Connection = connection;
                        cmd_zstEwidIns.ExecuteNonQuery(); // - zapis zestawienia do bazy
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Zapis zestawienia do bazy danych nie powiódł się !"
                            + Environment.NewLine
                            + ex.Message);
                    }
                }

                // Wyświetlenie komunikatu zakończenia
                infoMsg = "";
                // nazwa was assigned inside the using block and is reused here, so the message
                // names the row actually written.
                infoMsg += "Zestawienie SQL zostało zainstalowane w programie." + Environment.NewLine;
                infoMsg += Environment.NewLine;
                infoMsg += "Znajduje się w module 'Widok->Zestawienia' " + Environment.NewLine;
                infoMsg += "pod nazwą '" + nazwa + "'.";

                MessageBox.Show(infoMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                infoMsg = "Instalacja zestawienia nie powiodła się !"
                    + Environment.NewLine + ex.Message;

                MessageBox.Show(infoMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //---------------------------------------------------------------------

        private string ZstGenerujSql()
        {
            // Example with warehouses 1 "MAG" and 3 "SKL" checked and the sum on: after the three
            // goods columns come ",[1].st_Stan [MAG]", ",[3].st_Stan [SKL]", ",[1].st_Stan +
            // [3].st_Stan [Razem]", "from tw__Towar", two "join tw_Stan [n] on ..." lines, and the
            // two where lines.
            StringBuilder zstSb = new StringBuilder();
            zstSb.AppendLine("select [tw_Symbol] [Symbol]");
            zstSb.AppendLine(",[tw_Nazwa] [Nazwa]");
            zstSb.AppendLine(",[tw_JednMiary] [J.m.]");

            // CheckedItems follows list order, so the stock columns appear in the order the
            // warehouses were loaded.
            for (int i = 0; i < listViewMagazyny.CheckedItems.Count; i++)
            {
                ListViewItem li = listViewMagazyny.CheckedItems[i];
                int mag_Id = (int)li.Tag;
                // A lookup by the name "mag_Symbol" finds the first subitem, which PobierzMagazyny
                // names so. Renaming it there breaks this lookup.
                string mag_Symbol = li.SubItems["mag_Symbol"].Text;

                zstSb.Append(",");
                zstSb.Append("[");
                // The numeric id is used as the table alias, so aliases never clash even when
                // symbols repeat or contain spaces.
                zstSb.Append(mag_Id.ToString());
                zstSb.Append("].st_Stan [");
                // Doubling ] keeps a symbol like "A]B" inside its brackets as [A]]B].
                zstSb.Append(mag_Symbol.Replace("]", "]]"));
                zstSb.AppendLine("]");
            }

            if (checkBoxMagSumaWybranych.Checked)
            {
                // One leading comma, then the terms joined by " + "; callers reach this only with
                // at least one checked item, so the expression is never empty.
                zstSb.Append(",");

                for (int i = 0; i < listViewMagazyny.CheckedItems.Count; i++)
                {
                    ListViewItem li = listViewMagazyny.CheckedItems[i];
                    int mag_Id = (int)li.Tag;

                    zstSb.Append("[");
                    zstSb.Append(mag_Id.ToString());
                    zstSb.Append("].st_Stan");
                    // The separator goes between terms only, not after the last one.
                    if (i < listViewMagazyny.CheckedItems.Count - 1)
                        zstSb.Append(" + ");
                }

                zstSb.AppendLine(" [Razem]");
            }

            zstSb.AppendLine("from tw__Towar");

            // Inner joins drop any goods that lack a tw_Stan row in any checked warehouse.
            for (int i = 0; i < listViewMagazyny.CheckedItems.Count; i++)
            {
                ListViewItem li = listViewMagazyny.CheckedItems[i];
                int mag_Id = (int)li.Tag;

                zstSb.Append("join tw_Stan [");
                zstSb.Append(mag_Id.ToString());
                zstSb.Append("] on tw_Id = [");
                zstSb.Append(mag_Id.ToString());
                zstSb.Append("].st_TowId and [");
                zstSb.Append(mag_Id.ToString());
                zstSb.Append("].st_MagId = ");
                zstSb.AppendLine(mag_Id.ToString());
            }

            // Only goods not marked deleted and not blocked are listed.
            zstSb.AppendLine("where tw_Usuniety = 0");
            zstSb.AppendLine("and tw_Zablokowany = 0");

            return zstSb.ToString();
        }

        //---------------------------------------------------------------------

        public int InsertIdent(string nazwa, SqlConnection connection)
        {
            // Rebinds the shared command to the caller's open connection; the designer connection
            // is not used.
            cmd_spIdentyfikator.Connection = connection;
    
            // Nazwa w tabeli identyfikatorow
            cmd_spIdentyfikator.Parameters["@nazwa"].Value = nazwa;

            // Ilosc zarezerwowanych identyfikatorow
            cmd_spIdentyfikator.Parameters["@liczba"].Value = 1;

            // Rezerwowany identyfikator
            cmd_spIdentyfikator.Parameters["@wynik"].Value = 0;

            // Rezerwacja identyfikatora dla tabeli
            cmd_spIdentyfikator.ExecuteNonQuery();

            // The (int) unboxing throws if the procedure leaves @wynik as DBNull.
            return (int)cmd_spIdentyfikator.Parameters["@wynik"].Value;
        }

        //---------------------------------------------------------------------

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the address through the shell, in the user's default browser.
            System.Diagnostics.Process.Start("http://www.MivoFen.example");
        }

        //---------------------------------------------------------------------

        private void btnZamknij_Click(object sender, EventArgs e)
        {
            // Closing the main form disposes it, which runs Dispose below.
            this.Close();
        }

        //---------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // disposing is true only on an explicit Dispose, the only point where managed objects
            // such as the container and the font may be released.
            if (disposing && (components != null))
            {
                components.Dispose();
                fontWingdings.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates and lays out every control, wires all the event handlers defined above, and
        /// loads the image list, icon and insert command text from the form resources. It also
        /// defines the parameters of both SQL commands, starts Copy and Install disabled with the
        /// sum checkbox checked, and sets the company combo to show Key and sort its items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.groupBoxSQLServer = new System.Windows.Forms.GroupBox();
            this.btnPolacz = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.textBoxSqlServerHaslo = new System.Windows.Forms.TextBox();
            this.labelSqlServerHaslo = new System.Windows.Forms.Label();
            this.textBoxSqlServerUzytkownik = new System.Windows.Forms.TextBox();
            this.labelSqlServerUzytkownik = new System.Windows.Forms.Label();
            this.checkBoxSQLServerAutentykacjaWindows = new System.Windows.Forms.CheckBox();
            this.comboBoxSQLSeverNazwa = new System.Windows.Forms.ComboBox();
            this.labelSqlServerNazwa = new System.Windows.Forms.Label();
            this.groupBoxPodmiot = new System.Windows.Forms.GroupBox();
            this.comboBoxPodmiot = new System.Windows.Forms.ComboBox();
            this.labelPodmiotNazwa = new System.Windows.Forms.Label();
            this.groupBoxMagazyn = new System.Windows.Forms.GroupBox();
            this.checkBoxMagSumaWybranych = new System.Windows.Forms.CheckBox();
            this.listViewMagazyny = new System.Windows.Forms.ListView();
            this.mag_Symbol = new System.Windows.Forms.ColumnHeader();
            this.mag_Nazwa = new System.Windows.Forms.ColumnHeader();
            this.mag_Glowny = new System.Windows.Forms.ColumnHeader();
            this.contextMenuMagazyny = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripZstKopiuj = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripZstInstaluj = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemZaznaczWszystko = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOdznaczWszystko = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOdwrocZaznaczenie = new System.Windows.Forms.ToolStripMenuItem();
            this.btnZstInstaluj = new System.Windows.Forms.Button();
            this.btnZstKopiuj = new System.Windows.Forms.Button();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.connection = new System.Data.SqlClient.SqlConnection();
            this.cmd_spIdentyfikator = new System.Data.SqlClient.SqlCommand();
            this.cmd_zstEwidIns = new System.Data.SqlClient.SqlCommand();
            this.btnZamknij = new System.Windows.Forms.Button();
            this.groupBoxSQLServer.SuspendLayout();
            this.groupBoxPodmiot.SuspendLayout();
            this.groupBoxMagazyn.SuspendLayout();
            this.contextMenuMagazyny.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSQLServer
            // 
            this.groupBoxSQLServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSQLServer.Controls.Add(this.btnPolacz);
            this.groupBoxSQLServer.Controls.Add(this.textBoxSqlServerHaslo);
            this.groupBoxSQLServer.Controls.Add(this.labelSqlServerHaslo);
            this.groupBoxSQLServer.Controls.Add(this.textBoxSqlServerUzytkownik);
            this.groupBoxSQLServer.Controls.Add(this.labelSqlServerUzytkownik);
            this.groupBoxSQLServer.Controls.Add(this.checkBoxSQLServerAutentykacjaWindows);
            this.groupBoxSQLServer.Controls.Add(this.comboBoxSQLSeverNazwa);
            this.groupBoxSQLServer.Controls.Add(this.labelSqlServerNazwa);
            this.groupBoxSQLServer.Location = new System.Drawing.Point(4, 4);
            this.groupBoxSQLServer.Name = "groupBoxSQLServer";
            this.groupBoxSQLServer.Size = new System.Drawing.Size(456, 140);
            this.groupBoxSQLServer.TabIndex = 0;
            this.groupBoxSQLServer.TabStop = false;
            this.groupBoxSQLServer.Text = " SQL Server ";
            // 
            // btnPolacz
            // 
            this.btnPolacz.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPolacz.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPolacz.ImageIndex = 0;
            this.btnPolacz.ImageList = this.imageList;
            this.btnPolacz.Location = new System.Drawing.Point(340, 108);
            this.btnPolacz.Name = "btnPolacz";
            this.btnPolacz.Size = new System.Drawing.Size(108, 24);
            this.btnPolacz.TabIndex = 7;
            this.btnPolacz.Text = "Połącz";
            this.btnPolacz.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPolacz.UseVisualStyleBackColor = true;
            this.btnPolacz.Click += new System.EventHandler(this.btnPodlacz_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "1322134953_shutdown.ico");
            this.imageList.Images.SetKeyName(1, "1322559236_editcopy.ico");
            this.imageList.Images.SetKeyName(2, "1322137209_db_add.ico");
            // 
            // textBoxSqlServerHaslo
            // 
            this.textBoxSqlServerHaslo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSqlServerHaslo.Location = new System.Drawing.Point(92, 84);
            this.textBoxSqlServerHaslo.Name = "textBoxSqlServerHaslo";
            this.textBoxSqlServerHaslo.Size = new System.Drawing.Size(356, 20);
            this.textBoxSqlServerHaslo.TabIndex = 6;
            this.textBoxSqlServerHaslo.UseSystemPasswordChar = true;
            // 
            // labelSqlServerHaslo
            // 
            this.labelSqlServerHaslo.AutoSize = true;
            this.labelSqlServerHaslo.Location = new System.Drawing.Point(8, 88);
            this.labelSqlServerHaslo.Name = "labelSqlServerHaslo";
            this.labelSqlServerHaslo.Size = new System.Drawing.Size(39, 13);
            this.labelSqlServerHaslo.TabIndex = 5;
            this.labelSqlServerHaslo.Text = "Hasło:";
            this.labelSqlServerHaslo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxSqlServerUzytkownik
            // 
            this.textBoxSqlServerUzytkownik.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSqlServerUzytkownik.Location = new System.Drawing.Point(92, 60);
            this.textBoxSqlServerUzytkownik.Name = "textBoxSqlServerUzytkownik";
            this.textBoxSqlServerUzytkownik.Size = new System.Drawing.Size(356, 20);
            this.textBoxSqlServerUzytkownik.TabIndex = 4;
            // 
            // labelSqlServerUzytkownik
            // 
            this.labelSqlServerUzytkownik.AutoSize = true;
            this.labelSqlServerUzytkownik.Location = new System.Drawing.Point(8, 64);
            this.labelSqlServerUzytkownik.Name = "labelSqlServerUzytkownik";
            this.labelSqlServerUzytkownik.Size = new System.Drawing.Size(65, 13);
            this.labelSqlServerUzytkownik.TabIndex = 3;
            this.labelSqlServerUzytkownik.Text = "Użytkownik:";
            this.labelSqlServerUzytkownik.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxSQLServerAutentykacjaWindows
            // 
            this.checkBoxSQLServerAutentykacjaWindows.AutoSize = true;
            this.checkBoxSQLServerAutentykacjaWindows.Location = new System.Drawing.Point(92, 40);
            this.checkBoxSQLServerAutentykacjaWindows.Name = "checkBoxSQLServerAutentykacjaWindows";
            this.checkBoxSQLServerAutentykacjaWindows.Size = new System.Drawing.Size(166, 17);
            this.checkBoxSQLServerAutentykacjaWindows.TabIndex = 2;
            this.checkBoxSQLServerAutentykacjaWindows.Text = "włącz autentykację Windows";
            this.checkBoxSQLServerAutentykacjaWindows.UseVisualStyleBackColor = true;
            this.checkBoxSQLServerAutentykacjaWindows.CheckedChanged += new System.EventHandler(this.checkBoxSQLServerAutentykacjaWindows_CheckedChanged);
            // 
            // comboBoxSQLSeverNazwa
            // 
            this.comboBoxSQLSeverNazwa.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSQLSeverNazwa.FormattingEnabled = true;
            this.comboBoxSQLSeverNazwa.Location = new System.Drawing.Point(92, 16);
            this.comboBoxSQLSeverNazwa.Name = "comboBoxSQLSeverNazwa";
            this.comboBoxSQLSeverNazwa.Size = new System.Drawing.Size(356, 21);
            this.comboBoxSQLSeverNazwa.Sorted = true;
            this.comboBoxSQLSeverNazwa.TabIndex = 1;
            this.comboBoxSQLSeverNazwa.DropDown += new System.EventHandler(this.comboBoxSQLSeverNazwa_DropDown);
            // 
            // labelSqlServerNazwa
            // 
            this.labelSqlServerNazwa.AutoSize = true;
            this.labelSqlServerNazwa.Location = new System.Drawing.Point(8, 20);
            this.labelSqlServerNazwa.Name = "labelSqlServerNazwa";
            this.labelSqlServerNazwa.Size = new System.Drawing.Size(43, 13);
            this.labelSqlServerNazwa.TabIndex = 0;
            this.labelSqlServerNazwa.Text = "Nazwa:";
            this.labelSqlServerNazwa.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxPodmiot
            // 
            this.groupBoxPodmiot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPodmiot.Controls.Add(this.comboBoxPodmiot);
            this.groupBoxPodmiot.Controls.Add(this.labelPodmiotNazwa);
            this.groupBoxPodmiot.Location = new System.Drawing.Point(4, 144);
            this.groupBoxPodmiot.Name = "groupBoxPodmiot";
            this.groupBoxPodmiot.Size = new System.Drawing.Size(456, 44);
            this.groupBoxPodmiot.TabIndex = 1;
            this.groupBoxPodmiot.TabStop = false;
            this.groupBoxPodmiot.Text = " Podmiot ";
            // 
            // comboBoxPodmiot
            // 
            this.comboBoxPodmiot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxPodmiot.DisplayMember = "Key";
            this.comboBoxPodmiot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPodmiot.Location = new System.Drawing.Point(92, 16);
            this.comboBoxPodmiot.Name = "comboBoxPodmiot";
            this.comboBoxPodmiot.Size = new System.Drawing.Size(356, 21);
            this.comboBoxPodmiot.Sorted = true;
            this.comboBoxPodmiot.TabIndex = 1;
            this.comboBoxPodmiot.ValueMember = "Value";
            this.comboBoxPodmiot.SelectedIndexChanged += new System.EventHandler(this.comboBoxPodmiot_SelectedIndexChanged);
            // 
            // labelPodmiotNazwa
            // 
            this.labelPodmiotNazwa.AutoSize = true;
            this.labelPodmiotNazwa.Location = new System.Drawing.Point(8, 20);
            this.labelPodmiotNazwa.Name = "labelPodmiotNazwa";
            this.labelPodmiotNazwa.Size = new System.Drawing.Size(43, 13);
            this.labelPodmiotNazwa.TabIndex = 0;
            this.labelPodmiotNazwa.Text = "Nazwa:";
            this.labelPodmiotNazwa.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxMagazyn
            // 
            this.groupBoxMagazyn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxMagazyn.Controls.Add(this.checkBoxMagSumaWybranych);
            this.groupBoxMagazyn.Controls.Add(this.listViewMagazyny);
            this.groupBoxMagazyn.Location = new System.Drawing.Point(4, 188);
            this.groupBoxMagazyn.Name = "groupBoxMagazyn";
            this.groupBoxMagazyn.Size = new System.Drawing.Size(456, 218);
            this.groupBoxMagazyn.TabIndex = 2;
            this.groupBoxMagazyn.TabStop = false;
            this.groupBoxMagazyn.Text = " Magazyny ";
            // 
            // checkBoxMagSumaWybranych
            // 
            this.checkBoxMagSumaWybranych.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
            this.checkBoxMagSumaWybranych.AutoSize = true;
            this.checkBoxMagSumaWybranych.Checked = true;
            this.checkBoxMagSumaWybranych.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMagSumaWybranych.Location = new System.Drawing.Point(8, 194);
            this.checkBoxMagSumaWybranych.Name = "checkBoxMagSumaWybranych";
            this.checkBoxMagSumaWybranych.Size = new System.Drawing.Size(209, 17);
            this.checkBoxMagSumaWybranych.TabIndex = 1;
            this.checkBoxMagSumaWybranych.Text = "suma stanów z wybranych magazynów";
            this.checkBoxMagSumaWybranych.UseVisualStyleBackColor = true;
            // 
            // listViewMagazyny
            // 
            this.listViewMagazyny.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewMagazyny.CheckBoxes = true;
            this.listViewMagazyny.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mag_Symbol,
            this.mag_Nazwa,
            this.mag_Glowny});
            this.listViewMagazyny.ContextMenuStrip = this.contextMenuMagazyny;
            this.listViewMagazyny.FullRowSelect = true;
            this.listViewMagazyny.GridLines = true;
            this.listViewMagazyny.Location = new System.Drawing.Point(8, 16);
            this.listViewMagazyny.MultiSelect = false;
            this.listViewMagazyny.Name = "listViewMagazyny";
            this.listViewMagazyny.Size = new System.Drawing.Size(440, 170);
            this.listViewMagazyny.TabIndex = 0;
            this.listViewMagazyny.UseCompatibleStateImageBehavior = false;
            this.listViewMagazyny.View = System.Windows.Forms.View.Details;
            this.listViewMagazyny.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewMagazyn_ItemChecked);
            // 
            // mag_Symbol
            // 
            this.mag_Symbol.Text = "Symbol";
            this.mag_Symbol.Width = 80;
            // 
            // mag_Nazwa
            // 
            this.mag_Nazwa.Text = "Nazwa";
            this.mag_Nazwa.Width = 275;
            // 
            // mag_Glowny
            // 
            this.mag_Glowny.Text = "Główny";
            this.mag_Glowny.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // contextMenuMagazyny
            // 
            this.contextMenuMagazyny.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripZstKopiuj,
            this.toolStripZstInstaluj,
            this.toolStripMenuItem1,
            this.menuItemZaznaczWszystko,
            this.menuItemOdznaczWszystko,
            this.menuItemOdwrocZaznaczenie});
            this.contextMenuMagazyny.Name = "contextMenuMagazyny";
            this.contextMenuMagazyny.Size = new System.Drawing.Size(209, 120);
            this.contextMenuMagazyny.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuMagazyny_Opening);
            // 
            // toolStripZstKopiuj
            // 
            this.toolStripZstKopiuj.Name = "toolStripZstKopiuj";
            this.toolStripZstKopiuj.Size = new System.Drawing.Size(208, 22);
            this.toolStripZstKopiuj.Text = "Kopiuj do schowka";
            this.toolStripZstKopiuj.Click += new System.EventHandler(this.toolStripZstKopiuj_Click);
            // 
            // toolStripZstInstaluj
            // 
            this.toolStripZstInstaluj.Name = "toolStripZstInstaluj";
            this.toolStripZstInstaluj.Size = new System.Drawing.Size(208, 22);
            this.toolStripZstInstaluj.Text = "Instaluj w programie";
            this.toolStripZstInstaluj.Click += new System.EventHandler(this.toolStripZstInstaluj_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(205, 6);
            // 
            // menuItemZaznaczWszystko
            // 
            this.menuItemZaznaczWszystko.Name = "menuItemZaznaczWszystko";
            this.menuItemZaznaczWszystko.ShortcutKeyDisplayString = "Ctrl+A";
            this.menuItemZaznaczWszystko.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control)));
            this.menuItemZaznaczWszystko.Size = new System.Drawing.Size(208, 22);
            this.menuItemZaznaczWszystko.Text = "Zaznacz wszystko";
            this.menuItemZaznaczWszystko.Click += new System.EventHandler(this.menuItemZaznaczWszystko_Click);
            // 
            // menuItemOdznaczWszystko
            // 
            this.menuItemOdznaczWszystko.Name = "menuItemOdznaczWszystko";
            this.menuItemOdznaczWszystko.Size = new System.Drawing.Size(208, 22);
            this.menuItemOdznaczWszystko.Text = "Odznacz wszystko";
            this.menuItemOdznaczWszystko.Click += new System.EventHandler(this.menuItemOdznaczWszystko_Click);
            // 
            // menuItemOdwrocZaznaczenie
            // 
            this.menuItemOdwrocZaznaczenie.Name = "menuItemOdwrocZaznaczenie";
            this.menuItemOdwrocZaznaczenie.Size = new System.Drawing.Size(208, 22);
            this.menuItemOdwrocZaznaczenie.Text = "Odwróć zaznaczenie";
            this.menuItemOdwrocZaznaczenie.Click += new System.EventHandler(this.menuItemOdwrocZaznaczenie_Click);
            // 
            // btnZstInstaluj
            // 
            this.btnZstInstaluj.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnZstInstaluj.Enabled = false;
            this.btnZstInstaluj.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnZstInstaluj.ImageIndex = 2;
            this.btnZstInstaluj.ImageList = this.imageList;
            this.btnZstInstaluj.Location = new System.Drawing.Point(116, 412);
            this.btnZstInstaluj.Name = "btnZstInstaluj";
            this.btnZstInstaluj.Size = new System.Drawing.Size(108, 24);
            this.btnZstInstaluj.TabIndex = 4;
            this.btnZstInstaluj.Text = "Instaluj";
            this.btnZstInstaluj.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnZstInstaluj.Click += new System.EventHandler(this.btnZstInstaluj_Click);
            // 
            // btnZstKopiuj
            // 
            this.btnZstKopiuj.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnZstKopiuj.Enabled = false;
            this.btnZstKopiuj.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnZstKopiuj.ImageIndex = 1;
            this.btnZstKopiuj.ImageList = this.imageList;
            this.btnZstKopiuj.Location = new System.Drawing.Point(4, 412);
            this.btnZstKopiuj.Name = "btnZstKopiuj";
            this.btnZstKopiuj.Size = new System.Drawing.Size(108, 24);
            this.btnZstKopiuj.TabIndex = 3;
            this.btnZstKopiuj.Text = "Kopiuj";
            this.btnZstKopiuj.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnZstKopiuj.Click += new System.EventHandler(this.btnZstKopiuj_Click);
            // 
            // linkLabel
            // 
            this.linkLabel.ActiveLinkColor = System.Drawing.SystemColors.Highlight;
            this.linkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.linkLabel.LinkColor = System.Drawing.Color.Black;
            this.linkLabel.Location = new System.Drawing.Point(228, 416);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(120, 16);
            this.linkLabel.TabIndex = 5;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "www.MivoFen.example";
            this.linkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // connection
            // 
            this.connection.ConnectionString = "Data Source=sqlhost.example;Initial Catalog=DEMO3;Integrated Security=True";
            this.connection.FireInfoMessageEventOnUserErrors = false;
            // 
            // cmd_spIdentyfikator
            // 
            this.cmd_spIdentyfikator.CommandText = "spIdentyfikator";
            this.cmd_spIdentyfikator.CommandType = System.Data.CommandType.StoredProcedure;
            this.cmd_spIdentyfikator.Connection = this.connection;
            this.cmd_spIdentyfikator.Parameters.AddRange(new System.Data.SqlClient.SqlParameter[] {
            new System.Data.SqlClient.SqlParameter("@RETURN_VALUE", System.Data.SqlDbType.Int, 4, System.Data.ParameterDirection.ReturnValue, false, ((byte)(0)), ((byte)(0)), "", System.Data.DataRowVersion.Current, null),
            new System.Data.SqlClient.SqlParameter("@nazwa", System.Data.SqlDbType.VarChar, 50),
            new System.Data.SqlClient.SqlParameter("@liczba", System.Data.SqlDbType.Int, 4),
            new System.Data.SqlClient.SqlParameter("@wynik", System.Data.SqlDbType.Int, 4, System.Data.ParameterDirection.InputOutput, false, ((byte)(0)), ((byte)(0)), "", System.Data.DataRowVersion.Current, null)});
            // 
            // cmd_zstEwidIns
            // 
            this.cmd_zstEwidIns.CommandText = resources.GetString("cmd_zstEwidIns.CommandText");
            this.cmd_zstEwidIns.Connection = this.connection;
            this.cmd_zstEwidIns.Parameters.AddRange(new System.Data.SqlClient.SqlParameter[] {
            new System.Data.SqlClient.SqlParameter("@zst_Id", System.Data.SqlDbType.Int, 4, "zst_Id"),
            new System.Data.SqlClient.SqlParameter("@zst_Nazwa", System.Data.SqlDbType.VarChar, 255, "zst_Nazwa"),
            new System.Data.SqlClient.SqlParameter("@zst_Opis", System.Data.SqlDbType.VarChar, 255, "zst_Opis"),
            new System.Data.SqlClient.SqlParameter("@zst_Typ", System.Data.SqlDbType.Int, 4, "zst_Typ"),
            new System.Data.SqlClient.SqlParameter("@zst_ProgFlagi", System.Data.SqlDbType.Int, 4, "zst_ProgFlagi"),
            new System.Data.SqlClient.SqlParameter("@zst_User", System.Data.SqlDbType.Bit, 1, "zst_User"),
            new System.Data.SqlClient.SqlParameter("@zst_Tresc", System.Data.SqlDbType.Text, 2147483647, "zst_Tresc"),
            new System.Data.SqlClient.SqlParameter("@zst_Dll", System.Data.SqlDbType.VarChar, 512, "zst_Dll"),
            new System.Data.SqlClient.SqlParameter("@zst_ProgId", System.Data.SqlDbType.VarChar, 255, "zst_ProgId"),
            new System.Data.SqlClient.SqlParameter("@zst_IdKategorii", System.Data.SqlDbType.Int, 4, "zst_IdKategorii"),
            new System.Data.SqlClient.SqlParameter("@zst_DataUzycia", System.Data.SqlDbType.DateTime, 8, "zst_DataUzycia"),
            new System.Data.SqlClient.SqlParameter("@zst_Ikona", System.Data.SqlDbType.Int, 4, "zst_Ikona"),
            new System.Data.SqlClient.SqlParameter("@zst_TrescDefiniowalne", System.Data.SqlDbType.Image, 2147483647, "zst_TrescDefiniowalne")});
            // 
            // btnZamknij
            // 
            this.btnZamknij.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnZamknij.Location = new System.Drawing.Point(352, 412);
            this.btnZamknij.Name = "btnZamknij";
            this.btnZamknij.Size = new System.Drawing.Size(108, 24);
            this.btnZamknij.TabIndex = 6;
            this.btnZamknij.Text = "Zamknij";
            this.btnZamknij.UseVisualStyleBackColor = true;
            this.btnZamknij.Click += new System.EventHandler(this.btnZamknij_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 442);
            this.Controls.Add(this.btnZamknij);
            this.Controls.Add(this.btnZstInstaluj);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.btnZstKopiuj);
            this.Controls.Add(this.groupBoxMagazyn);
            this.Controls.Add(this.groupBoxPodmiot);
            this.Controls.Add(this.groupBoxSQLServer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Generator zestawienia SQL multistany dla Subiekta GT";
            this.groupBoxSQLServer.ResumeLayout(false);
            this.groupBoxSQLServer.PerformLayout();
            this.groupBoxPodmiot.ResumeLayout(false);
            this.groupBoxPodmiot.PerformLayout();
            this.groupBoxMagazyn.ResumeLayout(false);
            this.groupBoxMagazyn.PerformLayout();
            this.contextMenuMagazyny.ResumeLayout(false);
            this.ResumeLayout(false);
        }      
        #endregion
    }
}
