/*
 * Lets the user edit Discord Rich Presence fields, publish them through a DiscordRpcClient, and
 * keep them in a text backup between runs. All values live in the string array myargs. Each page
 * fills its controls from the array when it is built, and each button copies the controls back
 * into it before acting. SaveData and LoadData write and read the array one line per slot. Both
 * pages share this one form: a page switch first builds the new page, then removes the old page's
 * controls from Controls. Status messages from the connection reach the window only through
 * setInfoText.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using DiscordRPC;
using Button = System.Windows.Forms.Button;

namespace BasicRichPresenceApp
{
    public class Form1 : Form
    {

        /// <summary>
        /// The slots used here are 0 details, 2 state, 4 party max, 5 countdown seconds, 6 to 9
        /// image keys and texts, 17 join secret and 40 connection flag. The other slots are only
        /// carried through save and load.
        /// </summary>
        public string[] myargs = new string[50];
        /// <summary>
        /// Passed to DiscordRpcClient as the application ID. It is public, and this class never
        /// assigns it.
        /// </summary>
        public string mainLine = "";
        /// <summary>
        /// Replaced on each Connect, and the previous client is disposed first.
        /// </summary>
        public DiscordRpcClient client;
        /// <summary>
        /// Holds the main page's State box and also acts as the status display, since setInfoText
        /// writes into it. It is reassigned each time the main page is built.
        /// </summary>
        public TextBox tbx;
        /// <summary>
        /// Sized so that every control of both pages is visible. The backup is loaded before the
        /// main page is built, so the fields show what it holds.
        /// </summary>
        public Form1()
        {
            ClientSize = new Size(340, 295);
            LoadData();
            LoadMainPage();
        }
        /// <summary>
        /// An empty slot 4 or 5 leaves out the party or the countdown. int.Parse throws on
        /// non-numeric text, and the Connect click handler does not catch, so such input ends the
        /// click with an exception.
        /// </summary>
        public void ConnectToDiscord()
        {
            //call this to establish the connection to discords client.
            client?.Dispose();
            client = new DiscordRpcClient(mainLine);
            // The URI scheme is registered before Initialize. Subscribing to Join asks for the
            // join events that the OnJoin handler below displays.
            client.RegisterUriScheme();
            client.Initialize();
            client.Subscribe(EventType.Join);
           

            // When initialization fails, no presence is sent and the State box shows Error
            // instead.
            if (!client.IsInitialized)
            {
                setInfoText("Error");
                return;
            }
            // With slot 4 set to "4", the party shows size 1 of max 4. With slot 5 set to "90",
            // End is set about 90 seconds after Start, because both read UtcNow separately.
            client.SetPresence(new RichPresence()
            {

       
                Party = string.IsNullOrEmpty(myargs[4]) ? null : new Party()
                {
                    ID = "1",
                    Max = int.Parse(myargs[4]),
                    Size = 1,
                },

                Details = myargs[0],
                State = myargs[2],

                Assets = new Assets()
                {
                    LargeImageKey = myargs[6],
                    LargeImageText = myargs[7],
                    SmallImageKey = myargs[8],
                    SmallImageText = myargs[9],
                },
                Timestamps = new Timestamps()
                {
                    Start = DateTime.UtcNow,
                    End = string.IsNullOrEmpty(myargs[5]) ? (DateTime?)null
                        : DateTime.UtcNow + TimeSpan.FromSeconds(int.Parse(myargs[5])),
                },

                Secrets = new Secrets()
                {
                       JoinSecret = myargs[17],
                }
            });




     

            // Slot 40 keeps the client's state, so the flag that is shown and saved is real.
            myargs[40] = client.IsInitialized.ToString();
            // The shown status is parsed back from slot 40, so it always matches the saved value.
            setInfoText(bool.Parse(myargs[40])? "Connected" : "Disconected");
            // The handlers are attached to the newly created client on each Connect. All three
            // report through setInfoText, which may be entered from a thread other than the UI
            // thread.
            client.OnReady += (sender, e) =>
            {
                setInfoText("Ready!");
            };

            client.OnJoin += (sender, e) =>
            {

                // The received join secret replaces the text of the State box.
                setInfoText(e.Secret);
            };




            client.OnPresenceUpdate += (sender, e) =>
            {
                // Echoes the state of the updated presence back into the State box.
                setInfoText(e.Presence.State);
            };
        }
        public void LoadMainPage()
        {
            // Any exception while building the page is swallowed, which leaves whatever controls
            // were already added.
            try
            {
                BackColor = Color.White;
                Text = "Basic Rich Presence App Form1";

                // Rows step down by 40 pixels from y 10, with labels at x 10 and boxes at x 75.
                Label l = new Label();
                l.Text = "State:";
                l.Location = new Point(10, 10);
                l.AutoSize = true;
                Controls.Add(l);

                tbx = new TextBox();
                tbx.Text = myargs[2];
                tbx.Size = new Size(200, 30);
                tbx.Location = new Point(75, 10);
                Controls.Add(tbx);

                Label l2 = new Label();
                l2.Text = "Details:";
                l2.Location = new Point(10, 50);
                l2.AutoSize = true;
                Controls.Add(l2);

                TextBox tbx2 = new TextBox();
                tbx2.Text = myargs[0];
                tbx2.Size = new Size(200, 30);
                tbx2.Location = new Point(75, 50);
                Controls.Add(tbx2);

                Label l3 = new Label();
                l3.Text = "MaxSize:";
                l3.Location = new Point(10, 90);
                l3.AutoSize = true;
                Controls.Add(l3);

                TextBox tbx3 = new TextBox();
                tbx3.Text = myargs[4];
                tbx3.Size = new Size(200, 30);
                tbx3.Location = new Point(75, 90);
                Controls.Add(tbx3);

                Label l4 = new Label();
                l4.Text = "Time:";
                l4.Location = new Point(10, 130);
                l4.AutoSize = true;
                Controls.Add(l4);

                TextBox tbx4 = new TextBox();
                tbx4.Text = myargs[5];
                tbx4.Size = new Size(200, 30);
                tbx4.Location = new Point(75, 130);
                Controls.Add(tbx4);

                Button btnAssetInfo = new Button();
                Button btnConnect = new Button();
                Button btnSaveData = new Button();
                btnAssetInfo.Text = "Assets Info";
                btnAssetInfo.Location = new Point(10, 175);
                btnAssetInfo.Size = new Size(150, 30);

                // The lambda captures this call's local controls, so it removes exactly those. The
                // assets page is added before they are removed.
                btnAssetInfo.Click += (o, e) =>
                {
                    CopyBoxes();

                    LoadAssetsPage();
                    Controls.Remove(l);
                    Controls.Remove(l2);
                    Controls.Remove(l3);
                    Controls.Remove(l4);
                    Controls.Remove(btnAssetInfo);
                    Controls.Remove(btnConnect);
                    Controls.Remove(btnSaveData);
                    Controls.Remove(tbx);
                    Controls.Remove(tbx2);
                    Controls.Remove(tbx3);
                    Controls.Remove(tbx4);
                };

                btnConnect.Text = "Connect";
                btnConnect.Location = new Point(10, 215);
                btnConnect.Size = new Size(150, 30);

                // The MaxSize and Time text reaches int.Parse in ConnectToDiscord unchanged.
                btnConnect.Click += (o, e) =>
                {
                    CopyBoxes();

                    ConnectToDiscord();





                };

                btnSaveData.Text = "Save";
                // The lowest button ends at y 285, which is within the 295-pixel client height.
                btnSaveData.Location = new Point(10, 255);
                btnSaveData.Size = new Size(150, 30);

                // Saves the current main-page values along with the asset slots as they were last
                // copied.
                btnSaveData.Click += (o, e) =>
                {
                    CopyBoxes();
                    SaveData();


                };

                // Every button of this page copies the box text into myargs before it acts.
                void CopyBoxes()
                {
                    myargs[2] = tbx.Text;
                    myargs[0] = tbx2.Text;
                    myargs[4] = tbx3.Text;
                    myargs[5] = tbx4.Text;
                }




                Controls.Add(btnAssetInfo);
                Controls.Add(btnConnect);
                Controls.Add(btnSaveData);
               
              


            }
           catch
            {


            }



        }
        public void LoadAssetsPage()
        {
            BackColor = Color.White;
            try
            {
                // Opening the asset page disposes a connected client. The "Diconected" text lands
                // in the main page's State box, which the click handler removes right after, so
                // the message is not kept.
                if (client != null && client.IsInitialized)
                {
                    client.Dispose();
                    setInfoText("Diconected");

                }


                // These labels keep the default size. The boxes start at x 125 so they clear the
                // longer captions.
                Label l2 = new Label();
                l2.Text = "Large Image Key:";
                l2.Location = new Point(10, 10);
                Controls.Add(l2);

                TextBox tbx2 = new TextBox();
                tbx2.Text = myargs[6];
                tbx2.Size = new Size(200, 30);
                tbx2.Location = new Point(125, 10);
                Controls.Add(tbx2);

                Label l3 = new Label();
                l3.Text = "Large Image Text:";
                l3.Location = new Point(10, 50);
                Controls.Add(l3);

                TextBox tbx3 = new TextBox();
                tbx3.Text = myargs[7];
                tbx3.Size = new Size(200, 30);
                tbx3.Location = new Point(125, 50);
                Controls.Add(tbx3);

                Label l4 = new Label();
                l4.Text = "Small Image Key:";
                l4.Location = new Point(10, 90);
                Controls.Add(l4);

                TextBox tbx4 = new TextBox();
                tbx4.Text = myargs[8];
                tbx4.Size = new Size(200, 30);
                tbx4.Location = new Point(125, 90);
                Controls.Add(tbx4);

                Label l5 = new Label();
                l5.Text = "Small Image Text:";
                l5.Location = new Point(10, 130);
                Controls.Add(l5);

                TextBox tbx5 = new TextBox();
                tbx5.Text = myargs[9];
                tbx5.Size = new Size(200, 30);
                tbx5.Location = new Point(125, 130);
                Controls.Add(tbx5);



                Button btnMain = new Button();
                btnMain.Text = "Main Page";
                btnMain.Location = new Point(10, 175);
                btnMain.Size = new Size(150, 30);

                // This is the reverse of the main page's switch. The new main page gets fresh
                // boxes filled from myargs, including a new tbx.
                btnMain.Click += (o, e) =>
                {
                    CopyBoxes();

                    LoadMainPage();
                    Controls.Remove(l2);
                    Controls.Remove(l3);
                    Controls.Remove(l4);
                    Controls.Remove(l5);
                    Controls.Remove(btnMain);
                    Controls.Remove(tbx2);
                    Controls.Remove(tbx3);
                    Controls.Remove(tbx4);
                    Controls.Remove(tbx5);
                };

                // As on the main page, the button copies the box text into myargs before it acts.
                void CopyBoxes()
                {
                    myargs[6] = tbx2.Text;
                    myargs[7] = tbx3.Text;
                    myargs[8] = tbx4.Text;
                    myargs[9] = tbx5.Text;
                }

                Controls.Add(btnMain);
           


            }
            catch
            {


            }
        }

        public void SaveData()
        {

            // The path is relative, so the backup sits under the process's current directory.
            // client.logs is a directory holding DataBackup.txt.
            string pathString = @"info\client.logs";

            // Each save deletes the whole directory with its contents, then rebuilds it from
            // scratch.
            if (System.IO.Directory.Exists(pathString))
            {
                System.IO.Directory.Delete(pathString, true);

            }


            System.IO.Directory.CreateDirectory(pathString);


            // Create makes the empty file, and Close releases its handle so the StreamWriter below
            // can open it.
            System.IO.File.Create(pathString + "\\DataBackup.txt").Close();


            StreamWriter wr = new StreamWriter(pathString + "\\DataBackup.txt");

    
            // Writes every slot on its own line. A null slot becomes an empty line, so after
            // reloading it reads as "", which IsNullOrEmpty treats the same as null.
            for (int i = 0; i < myargs.Length; i++)
            {

                wr.WriteLine(myargs[i]);


            }
          
            wr.Close();


        }

        public void LoadData()
        {
            string pathString = @"info\client.logs";

            // On a first run there is no directory. The constructor calls this before anything
            // fills myargs, so SaveData then writes 50 empty lines.
            if (System.IO.Directory.Exists(pathString))
            {
                StreamReader r = new StreamReader(pathString + "\\DataBackup.txt");




                for (int i = 0; i < myargs.Length; i++)
                {
                    // ReadLine returns null past the end of the file, so a shorter file leaves the
                    // remaining slots null.
                    myargs[i] = r.ReadLine();



                }

                r.Close();


            }
            else
            {
                SaveData();


            }
        }
        public void setInfoText(string text)
        {
            // Client events may arrive off the UI thread. Invoke re-enters this method on the UI
            // thread, so tbx is only written there.
            if (InvokeRequired)
            {
                Action safeWrite = delegate { setInfoText(text); };
                Invoke(safeWrite);
            }
            else
            {
                tbx.Text = text;
            }
        }
    }
}
