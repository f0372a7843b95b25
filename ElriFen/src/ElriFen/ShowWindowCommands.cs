namespace ElriFen
{
    /// <summary>
    /// The nCmdShow argument of user32's ShowWindow (the Win32 SW_* codes). The code names none of
    /// them; a code is passed by casting its number.
    /// </summary>
    internal enum ShowWindowCommands
    {
    }
}
