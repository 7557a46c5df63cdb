namespace UPSConsoleApplication
{
    /// <summary>
    /// The steps of PollTimer_Tick's poll loop: test the link, send a frame, read its reply.
    /// ControlCommand and CheckCommand only hand over to the next step.
    /// </summary>
    internal enum StageName
    {
        TestCon,
        SendByte,
        ReceiveByte,
        ControlCommand,
        CheckCommand
    }
}
