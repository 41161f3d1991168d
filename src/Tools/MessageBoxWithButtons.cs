/*
 * Shows a one- or two-button message box through the XNA Guide and blocks the calling thread on a
 * ManualResetEvent until the callback stores the chosen button index.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Tools
{
    public static class MessageBoxWithButtons
    {
        public static Result Show(string messageBoxText, string caption, string button1, string button2)
        {
            int? returned = null;

            using (var mre = new ManualResetEvent(false))
            {
                // A null second label gives a single-button box.
                var lbl = (button2 == null ? new string[] { button1 } : new string[] { button1, button2 });
                Guide.BeginShowMessageBox(
                     caption,                 //titleText
                     messageBoxText,               //messageText
                     lbl,   // buttons
                     0,                   // focusButton    Index of the button that will initially have focus
                     MessageBoxIcon.None, // icon
                     result =>
                     {
                         returned = Guide.EndShowMessageBox(result);

                        //all done, signal completion!
                        mre.Set();
                     } ,
                      null);

                //wait for the signal that we're done!
                mre.WaitOne();
            }

            // A null index, which Guide returns when the box is dismissed without a choice, maps
            // to None, and so does any index other than 0 or 1.
            if (returned == null) return Result.None;

            if (returned == 0) return Result.Button1;

            if (returned == 1) return Result.Button2;

            return Result.None;
        }

        public enum Result
        {
            Button1,
            Button2,
            None
        }
    }
}
