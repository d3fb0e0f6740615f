// Stand-in for the GeoFramework GPS library: serial port numbers and baud rates.
namespace GeoFramework.IO.Serial
{
    public enum CommunicationPort
    {
        COM0 = 0, COM1, COM2, COM3, COM4, COM5, COM6, COM7, COM8, COM9, COM10,
        COM11, COM12, COM13, COM14, COM15, COM16, COM17, COM18, COM19, COM20
    }

    /// <summary>
    /// Each value is its rate in bits per second.
    /// </summary>
    public enum BaudRate
    {
        Baud4800 = 4800,
        Baud9600 = 9600,
        Baud14400 = 14400,
        Baud19200 = 19200,
        Baud28800 = 28800,
        Baud38400 = 38400,
        Baud57600 = 57600,
        Baud115200 = 115200
    }
}
