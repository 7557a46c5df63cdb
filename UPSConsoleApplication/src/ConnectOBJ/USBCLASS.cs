namespace ConnectOBJ
{
    /// <summary>
    /// A UPS on its USB serial link, which Linux names /dev/ttyUSB plus the first argument. The
    /// second argument is the USB interface of the UPS that carries that link; the kernel's
    /// usb-serial driver already gives each interface its own ttyUSB number, so it picks nothing
    /// more here. The protocol and its replies are those of RS232, at the 2400 baud of the link.
    /// </summary>
    public class USBCLASS : RS232
    {
        public USBCLASS(int Device, int Interface)
            : base("/dev/ttyUSB" + Device, 2400)
        {
        }
    }
}
