/*
 * Downloads one file from the address given at construction into a byte array using a WebClient,
 * writes it to a local path, and then offers to run that file as a setup and quit the application.
 * Progress text goes to an optional StatusIF, and completion goes to an optional InvokerIF; which
 * one is set depends on the constructor used. startDownload runs synchronously and retries once
 * without a proxy after a failure. It uses isDone to keep doExecute from running twice across that
 * recursive retry.
 */
using System;
using System.IO;
using System.Windows.Forms;
using De.BradeFen.CommonLib.Forms;
using System.Net;
using De.BradeFen.CommonLib.Interfaces;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /**
     * <summary>
     *  FtpClient dient zum Laden einer neuen Software Version 
     *  über den Update-Server und zum passiven Starten des Setups
     * </summary>
     */
	public class FtpClient
	{
        /// <summary>
        /// One WebClient per instance. The retry path clears its Proxy, and that change stays in
        /// place for any later download on this instance.
        /// </summary>
        private WebClient webClient = new WebClient();

        private byte[] fileData;
	    private string ftpAdressToFile;

        // Ziel zum Speichern des Downloads
	    private string fileDownloadDestination;

	    private StatusIF statusIF;
	    private InvokerIF invokerIF;

        private bool isErfolgreich = false;
        private bool isDone = false;
        /// <summary>
        /// Starts true and becomes false on the first failure. Nothing resets it, so an instance
        /// retries at most once over its lifetime.
        /// </summary>
        private bool is2ndTry = true;
        private bool isExecuteOnFinsh = true;
        /// <summary>
        /// Static, so it is shared by every FtpClient in the process rather than tracked per
        /// instance.
        /// </summary>
        private static bool isUpdateDownloadRunning;

	    private Form parentForm;

        /// <summary>
        /// Keeps the WebClient's default proxy and sets no StatusIF, so updateStatus does nothing
        /// for an instance built here.
        /// </summary>
        public FtpClient(string userName, string password, string ftpAdressToFile, string fileDownloadDestination, InvokerIF invokerIF, Form parentForm) {
            this.webClient.Credentials = new NetworkCredential(userName, password);

            this.parentForm = parentForm;

            this.ftpAdressToFile = ftpAdressToFile;
            this.fileDownloadDestination = fileDownloadDestination;

            this.invokerIF = invokerIF;
        }

        public FtpClient(string userName, string password, string ftpAdressToFile, string fileDownloadDestination, bool isUseProxySettings, StatusIF statusIF, Form parentForm) {
            this.updateStatus("Initialisiere Download ...", "");

            this.webClient.Credentials = new NetworkCredential(userName, password);

            this.parentForm = parentForm;

            this.ftpAdressToFile = ftpAdressToFile;
            this.fileDownloadDestination = fileDownloadDestination;

            this.statusIF = statusIF;

            // With false, Proxy is null and requests go direct. With true, the default proxy is
            // used for the first attempt only.
            if (!isUseProxySettings) {
                this.webClient.Proxy = null;
            }
        }

        public bool IsDone
        {
            get { return this.isDone; }
        }

        public bool IsUpdateDownloadRunning
        {
            get { return isUpdateDownloadRunning; }
        }


        public void startDownload() {
			this.isDone = false;

            isUpdateDownloadRunning = true;
            FileStream localFile = null;

            try {
                // Download File vom FTP-Server
                this.updateStatus("Download ...", "");
				// The whole file is held in memory before anything is written. fileData keeps it
				// afterwards for getFileData.
				this.fileData = this.webClient.DownloadData(this.ftpAdressToFile);

				this.updateStatus("Speicher Daten ...", "");
                // Download speichern
				localFile = File.Create(this.fileDownloadDestination);
				// File.Create above truncates any existing file at the destination. Its stream is
				// closed in finally, also when Write throws.
				localFile.Write(this.fileData, 0, this.fileData.Length);
                localFile.Flush();

				this.updateStatus("Fertig!", "");

                if (this.invokerIF != null) {
                    this.invokerIF.Notify();
                }

				this.isErfolgreich = true;
			}
			catch (Exception e) {
                // On the first failure the proxy is dropped and the whole method runs again
                // recursively. The return skips the error dialog and the Notify below, so only the
                // retry's outcome is reported.
                if (this.is2ndTry) {
			        this.webClient.Proxy = null;

			        this.is2ndTry = false;

			        this.startDownload();
			        return;
				}
				else {
                    this.updateStatus("Fehler beim Download!", "");

                    CancelMessageBox.ShowBox(this.parentForm, "Fehler beim Download: " + e.ToString(), "Fehlermeldung", false);
				}

                if (this.invokerIF != null) {
                    this.invokerIF.Notify();
                }
			}
			finally {
			    if (localFile != null) {
			        localFile.Close();
			    }

			    isUpdateDownloadRunning = false;

				// doExecute runs only after a successful write and only while isDone is still
				// false. Example: the first attempt fails and the retry succeeds. The inner
				// finally runs doExecute and sets isDone, so the outer finally skips it.
				if (this.isExecuteOnFinsh && this.isErfolgreich && !this.isDone) {
					this.doExecute();
				}

                this.isDone = true;
			}
		}

		/// <summary>
		/// Asks for confirmation, shows a notice, starts the downloaded file through the shell if
		/// it exists, and exits the application. Any exception ends in an error dialog instead of
		/// propagating.
		/// </summary>
		public void doExecute() {
			try {
                // Installationsstart bestätigen
				if (YesNoMessageBox.ShowBox(this.parentForm, "\nDer Download der neuen apokompass Softwareversion ist beendet.\n\nDie Datei liegt unter:\n" + this.fileDownloadDestination, "Frage", "Wollen Sie jetzt die Installation starten - apokompass wird dazu beendet?", false, "Installation starten", "Abbrechen") == DialogResult.Yes) 
				{
					InfoMessageBox.ShowBox(this.parentForm, "Falls Sie auch an anderen Arbeitsstationen bzw. Computern apokompass gestartet haben,\nbeenden Sie bitte dort unbedingt apokompass bevor Sie mit der Installation beginnen!\n\nDie apokompass Installation beginnt sobald Sie auf den Button klicken.", "Hinweis", "Installation beginnen");

                    // Start Setup
                    if (File.Exists(this.fileDownloadDestination)) {
                        System.Diagnostics.Process.Start(this.fileDownloadDestination);
				    }

					// Programm beenden
					System.Windows.Forms.Application.Exit();
				}
			}
			catch (Exception ex) {
                CancelMessageBox.ShowBox(this.parentForm, "Es ist folgender Fehler aufgetreten:\n\n" + ex.ToString(), false);
			}
		}

		/// <summary>
		/// Null until a DownloadData call has returned. Returns the buffer itself, not a copy.
		/// </summary>
		public byte[] getFileData() {
			return this.fileData;
		}

        /// <summary>
        /// Does nothing without a StatusIF, so progress reporting is optional.
        /// </summary>
        private void updateStatus(string mainText, string detailText) {
            if (this.statusIF == null) {
                return;
            }

            this.statusIF.updateDownloadStatus(mainText, detailText);
        }
    }
}
