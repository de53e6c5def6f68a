/*
 * Converts the horizontal DPI of a form's drawing surface into a scaling percentage and stores it
 * in Globals.DPI. SetDPIScaling reads DpiX from a Graphics created for the form and passes it to
 * GetDPIScaling. Failures are logged and not rethrown.
 */
using System;
using System.Windows.Forms;
using VideoConferenceAddin.BusinessLogic;

namespace VideoConferencePlugin.BusinessLogic
{
    class DPIScaling
    {
        public static void SetDPIScaling(Form form)
        {
            try
            {
                // The using block disposes the Graphics as soon as DpiX has been read.
                using (System.Drawing.Graphics graphics = form.CreateGraphics())
                {
                    Globals.DPI = GetDPIScaling(graphics.DpiX);
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error while set DPI scaling,in configuration ex - " + ex);
            }

        }

        private static Int32 GetDPIScaling(Single dpiX)
        {
            try
            {
                // Each case divides the DPI by 96 to get a percentage, so 120 gives 1.25, which
                // maps to 125. Matching on the float is exact. Only these five values map, so 168
                // or 119.5 falls to 100.
                switch (dpiX)
                {
                    case 96:
                        {
                            return 100;
                        }
                    case 120:
                        {
                            return 125;
                        }
                    case 144:
                        {
                            return 150;
                        }
                    case 192:
                        {
                            return 200;
                        }
                    case 240:
                        {
                            return 250;
                        }
                    default:
                        return 100;
                }
            }
            catch(Exception ex)
            {
                Debug.DebugMessage(2, "Error while GetDPIScaling,in configuration ex - " + ex);
                return 100;
            }

        }
    }
}
