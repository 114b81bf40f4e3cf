/*
 * Declares an empty abstract datagram base and a shutdown datagram that carries no data.
 */
namespace nsBELLATIA.nsFramework.ns35.nsNetwork
{
    #region TDatagram

    public abstract class TDatagram
    {
    }

    public class TShutdownDatagram : TDatagram
    {
        public TShutdownDatagram()
        {
        }
    }

    #endregion
}
