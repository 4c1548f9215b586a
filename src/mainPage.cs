namespace BasicRichPresenceApp
{
    /// <summary>
    /// Form with the designer cleanup pattern only. Controls, if any, are added elsewhere.
    /// </summary>
    public class mainPage : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
{
    // Null when the designer added no components.
    if (disposing && (components != null))
    {
        components.Dispose();
    }
    base.Dispose(disposing);
}
}
}
