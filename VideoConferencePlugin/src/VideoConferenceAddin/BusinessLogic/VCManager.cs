/*
 * Carries out the add-in's actions on top of the Globals state. AutoAuthenticate signs in again
 * from the saved logins.json credentials when the current REST client does not look logged in.
 * GetAddress resolves an Outlook recipient to an SMTP address. AddUriReservation writes the
 * co-space template to a temporary HTML file, inserts it into the open appointment's Word editor
 * and then deletes the file. ShowConfigForm shows the Configuration window once, reusing an open
 * instance if there is one. Errors are logged and turned into false, null or no action.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using RestSharp;
using System.Runtime.InteropServices;
using VideoConferenceAddin.VCEntites;


namespace VideoConferenceAddin.BusinessLogic
{
    class VCManager
    {
        VCJsonConfig JsonConfigObj = new VCJsonConfig();
        public VCManager()
        {
            
        }
        /// <summary>
        /// Returns true at once when the client's cookie container holds exactly three cookies.
        /// Otherwise it decrypts the saved password, replaces Globals.APIManagerObj with a new
        /// APIManager, logs in, and reports success according to Globals.LoginStatus after that
        /// call. With no saved login, or on any exception (for example a null saved password), the
        /// result is false.
        /// </summary>
        public bool AutoAuthenticate()
        {
            EnDecrypt _enDecrypt = new EnDecrypt();
            try
            {
                RestClient ResClient = null;
                ResClient = Globals.APIManagerObj.GetRestClient();
                string Password = null;

                if (ResClient.CookieContainer.Count != 3)
                {
                    VCLoginEntites _loginentites = JsonConfigObj.GetUserConfig();
                    if(_loginentites!=null)
                    {
                        // Password was stored in EnDecrypt form. Decrypt returns null when the
                        // text cannot be unprotected, and that null is passed on to Login.
                        Password = _enDecrypt.Decrypt(_loginentites.Password.Trim());
                        Globals.APIManagerObj = new APIManager();
                        Globals.APIManagerObj.Login(_loginentites.UserName, Password, false);

                        if (Globals.LoginStatus)
                        {
                            Debug.DebugMessage(3, "AutoAuthenticate is success ");
                            return true;
                        }
                        else
                        {
                            Debug.DebugMessage(3, "AutoAuthenticate is failed ");
                            return false;
                        }
                        
                    }
                    else
                        return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in AutoAuthenticate in VCManager " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// The status string records which step was last reached, so the log entry shows where
        /// resolution failed.
        /// </summary>
        public string GetAddress(Outlook.Recipient orecip)
        {
            String status = "initial";
            Outlook.AddressEntry oEntry = null;
            Outlook.ExchangeUser oExchangeUser = null;
            
            try
            {
                if (orecip == null)
                {
                    Debug.DebugMessage(2, "Null Recipient in GetAddress.");
                    return null;
                }

                string address = orecip.Address;
                // An address that contains "@" is taken to be SMTP already and is returned without
                // looking up the Exchange entry.
                if (address != null)
                    if (address.Contains("@"))
                        return address;

                status = "get address Entry";
                oEntry = orecip.AddressEntry;

                status = "GetExchangeUser";
                // GetExchangeUser returns null for entries that are not Exchange users. Reading
                // PrimarySmtpAddress then throws, and the method returns null with status
                // "PrimarySmtpAddress".
                oExchangeUser = oEntry.GetExchangeUser();

                status = "PrimarySmtpAddress";
                return oExchangeUser.PrimarySmtpAddress;
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in getAddress (" + status + ")  in VCManager " + ex.Message);                
                return null;
            }
            finally
            {
                if (oExchangeUser != null && Marshal.IsComObject(oExchangeUser))
                    Marshal.ReleaseComObject(oExchangeUser);
                if (oEntry != null && Marshal.IsComObject(oEntry))
                    Marshal.ReleaseComObject(oEntry);
                // The recipient the caller passed in is released too, so the caller must not use
                // it after this call.
                if (orecip != null && Marshal.IsComObject(orecip))
                    Marshal.ReleaseComObject(orecip);
                GC.Collect();

            }
        }
        /// <summary>
        /// Writes the content to TempFolderPath under a name made of fileType, " -", a timestamp
        /// down to ten-thousandths of a second, and ".html". The name is returned even when the
        /// write failed, so callers must be ready for a file that does not exist.
        /// </summary>
        private string SaveHTMLFile(string file, string fileType)
        {
            string _fileName = "";
            try
            {
                 _fileName = Globals.TempFolderPath + @"\" + fileType + " -" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".html";

                System.IO.StreamWriter _myfile = new System.IO.StreamWriter(_fileName);
                _myfile.WriteLine(file);
                _myfile.Close();

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in SaveHTMLFile  in VCManager " + ex.Message);
            }
            return _fileName;
        }
        private void DeleteHTMLFile(string fileName)
        {
            try
            {
                // The File.Exists check lets callers pass an empty or never-written name, which
                // happens when AddUriReservation fails before saving the file.
                if(File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in DeleteHTMLFile in VCManager " + ex.Message);
            }
        }
        /// <summary>
        /// Puts the e-mail template of the user's co-space into the body of the appointment open in
        /// the active inspector. An appointment has no HTML body, so the template goes in as a file
        /// inserted into the item's Word editor.
        /// </summary>
        public void AddUriReservation()
        {
            string fileName = "";
            try
            {
                string uriDetails = Globals.APIManagerObj.GetUriDetails();
                // GetUriDetails answers "Error" when the session could not be renewed.
                if (uriDetails != "Error")
                {
                    // The template is saved to a temporary .html file because Word's InsertFile
                    // takes a path, not a string.
                    fileName = SaveHTMLFile(uriDetails, "Body");
                    Outlook.Inspector inspector = Globals.objOutlook.ActiveInspector();
                    // Assumes the active inspector shows an item with a Word editor. If there is
                    // no inspector, the resulting exception is logged and nothing is inserted.
                    Word.Document wordEditor = (Word.Document)inspector.WordEditor;
                    // Content covers the whole document, so the template is inserted into the
                    // item's body range.
                    wordEditor.Content.InsertFile(fileName);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in AddUriReservation in VCManager " + ex.Message);
            }
            finally
            {
                // Runs after success or failure, so the temporary file is removed once Word has
                // read it.
                DeleteHTMLFile(fileName);
            }
        }
        /// <summary>
        /// Opens the configuration window, optionally after an information message. Calls made
        /// while that message is on screen are ignored through Globals.IsMessageClick.
        /// </summary>
        public void ShowConfigForm(bool showMsgBox)
        {
            try
            {
                if (Globals.IsMessageClick)
                {
                    if (showMsgBox)
                    {
                        // MessageBox.Show blocks until the user clicks OK, and the flag is cleared
                        // for that whole time.
                        Globals.IsMessageClick = false;
                       
                        MessageBox.Show("Please add the config information before you execute the process", "Configuration Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Globals.IsMessageClick = true;
                    }
                    
                    // Application.OpenForms is looked up by form name, so an already open
                    // Configuration window is brought forward instead of a second one being
                    // created.
                    Configuration config_Active = Application.OpenForms["Configuration"] as Configuration;
                    if (config_Active == null)
                    {
                        Configuration confi = new Configuration(false);
                        confi.StartPosition = FormStartPosition.CenterScreen;
                        confi.Show();
                    }
                    else
                        config_Active.BringToFront();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in ShowCofigForm in VCManager " + ex.Message);
            }
        }

    }
}
