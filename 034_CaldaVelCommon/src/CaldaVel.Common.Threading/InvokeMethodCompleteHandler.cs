namespace CaldaVel.Common.Threading
{
    /// <summary>
    /// Represents the method that will handle the completion of an invoked method.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="InvokeMethodEventArgs"/> that contains the event data.</param>
    public delegate void InvokeMethodCompleteHandler(object sender, InvokeMethodEventArgs e);
}
