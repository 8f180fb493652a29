using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace RozszerzenieGT.Tests
{
    /// <summary>
    /// Dostęp do prywatnych pól okna i odpowiadanie na jego komunikaty.
    /// </summary>
    static class Pomocnik
    {
        //---------------------------------------------------------------------

        public static T Pole<T>(object obiekt, string nazwa)
        {
            return (T)obiekt.GetType().GetField(nazwa, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obiekt);
        }

        //---------------------------------------------------------------------

        public static MainForm Okno()
        {
            MainForm okno = new MainForm();
            okno.Show();
            Application.DoEvents();
            return okno;
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Wykonuje akcję, odpowiada na pierwsze okno komunikatu, które się w niej pojawi,
        /// i zwraca jego tekst (null, gdy żadne się nie pojawiło).
        /// </summary>
        public static string Komunikat(Action akcja, DialogResult odpowiedz)
        {
            string tekst = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    if (f.GetType().Name == "MessageBoxForm" && tekst == null)
                    {
                        tekst = Pole<string>(f, "msgbox_text");
                        f.DialogResult = odpowiedz;
                    }
                }
            };
            timer.Start();
            try
            {
                akcja();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return tekst;
        }
    }
}
