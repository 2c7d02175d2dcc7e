namespace De.Lantavo.Client.Common {
    using System;

    /// <summary>
    /// Event data of a successful log on.
    /// </summary>
    public class LantavoLogOnSuccessfulEventArgs : EventArgs
    {
    }
}
