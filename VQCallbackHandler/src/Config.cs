/*
 * Keeps the sign-in record in logins.json under the user's application data folder.
 * CheckAndSaveUserConfig merges a new record into any existing file, replacing only the sign-in
 * fields. SaveUserConfig then writes the whole record as indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using VQCallbackHandler.Models;

namespace VQCallbackHandler
{
    public class Config
    {
        /// <summary>
        /// Ends with a backslash so file names append directly. The folder exists once
        /// Debug.InitialiseTrace has created its CallBackLogs subfolder.
        /// </summary>
        private string AppDataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VideoConferencingPlugin\\";
        public void CheckAndSaveUserConfig(LoginDetails loginDetails)
        {
            try
            {
                var fileName = AppDataFilePath + "logins.json";
                if (File.Exists(fileName))
                {
                    string json = "";
                    using (StreamReader r = new StreamReader(AppDataFilePath + "logins.json"))
                    {
                        json = r.ReadToEnd();
                    }
                    // URL, Revision and CoSpaceId keep their file values, and Password is cleared
                    // in both branches. A file holding just "null" deserializes to null, throws on
                    // the next line, and nothing is saved.
                    LoginDetails loginDetailsFromFile = JsonConvert.DeserializeObject<LoginDetails>(json);
                    loginDetailsFromFile.LoginResult = loginDetails.LoginResult;
                    loginDetailsFromFile.RedirectUri = loginDetails.RedirectUri;
                    loginDetailsFromFile.UserName = loginDetails.UserName;
                    loginDetailsFromFile.Password = null;
                    SaveUserConfig(loginDetailsFromFile);
                }
                else
                {
                    loginDetails.Password = null;
                    SaveUserConfig(loginDetails);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckAndSaveUserConfig :Config " + ex.Message);
            }
        }

        public void SaveUserConfig(LoginDetails loginDetails)
        {
            try
            {
                var dataJson = JsonConvert.SerializeObject(loginDetails, Newtonsoft.Json.Formatting.Indented);
                // Overwrites any existing file.
                using (StreamWriter writer = new StreamWriter(AppDataFilePath + "logins.json"))
                {
                    writer.Write(dataJson);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in SaveUserConfig :Config " + ex.Message);
            }
        }
    }
}
