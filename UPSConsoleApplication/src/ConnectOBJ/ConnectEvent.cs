namespace ConnectOBJ
{
    /// <summary>Raised by DeviceClass when a connection test succeeds.</summary>
    public delegate void ConnectEvent();
    /// <summary>Raised by DeviceClass when the link is dropped.</summary>
    public delegate void DisConnectEvent();
}
