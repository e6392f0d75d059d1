using System;

namespace IXVEVO.SCCM.HPSMInterface
{
    /// <summary>
    /// A server call that was refused or failed. ToString is the message the window shows.
    /// </summary>
    public class HPSMException : Exception
    {
        public HPSMException(string message) : base(message)
        {
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
