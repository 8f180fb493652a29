/*
 * Helpers for the form tests: read private instance fields by name through reflection, create and
 * show a MainForm with its pending messages processed, and run an action while a 50 ms Windows
 * Forms timer answers any message boxes it opens. The timer ticks on the UI thread, and ticks
 * still arrive while the action waits in a modal box, because that box runs its own message loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
            // A private field declared in a base class is not found; a wrong name makes GetField
            // return null, so GetValue throws NullReferenceException.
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
        /// Wykonuje akcję, odpowiada po kolei na okna komunikatów, które się w niej pojawią
        /// (po odpowiedziach z listy OK), i zwraca ich teksty.
        /// </summary>
        public static List<string> Komunikaty(Action akcja, params DialogResult[] odpowiedzi)
        {
            List<string> teksty = new List<string>();
            List<Form> odpowiedziane = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    if (f.GetType().Name == "MessageBoxForm" && !odpowiedziane.Contains(f))
                    {
                        odpowiedziane.Add(f);
                        teksty.Add(Pole<string>(f, "msgbox_text"));
                        // Answers go in order of appearance, then OK: with odpowiedzi [Yes, No]
                        // and three boxes, they get Yes, No and OK.
                        f.DialogResult = teksty.Count <= odpowiedzi.Length ? odpowiedzi[teksty.Count - 1] : DialogResult.OK;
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
            return teksty;
        }
    }
}
