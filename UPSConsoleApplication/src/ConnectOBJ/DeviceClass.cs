/*
 * Base class for a device connection. Subclasses supply connect, disconnect, send and receive, and
 * this class keeps the shared state: the connected flag, a ten-slot command stack, the receive
 * flag and an error count. AddOneError calls the subclass DisConnect once three errors pile up
 * without a ClearError in between. It then clears the connected flag and resets the count.
 */
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;

namespace ConnectOBJ
{
    public abstract class DeviceClass
    {
        /// <summary>
        /// Holds up to ten commands, and CommandPoint is both the count in use and the next free
        /// slot.
        /// </summary>
        protected String[] CommandBuffer = new String[10];
        protected String M_LastCommand = "";
        protected int CommandPoint = 0;

        private ConnectOBJ.DisConnectEvent disConnectHandler;
        private ConnectOBJ.ConnectEvent connectHandler;
        protected Boolean M_IsConnect = false;
        protected Boolean M_ShouldReceive = true;
        protected int Errortime = 0;
        protected string ReceiveStr;
        /// <summary>
        /// Add and remove lock on the instance, so subscribers can be changed from several threads
        /// without losing a handler.
        /// </summary>
        public event ConnectOBJ.DisConnectEvent DisConnectEventHappen
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add	{disConnectHandler += value;} 
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove	{disConnectHandler -= value;} 
        }
        public event ConnectOBJ.ConnectEvent ConnectEventHappen
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add	{connectHandler += value;} 
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove	{connectHandler -= value;} 
        }
        public abstract bool TestConnect(String ConnPort, bool single);
        public abstract void DisConnect();
        public Boolean IsConnect
        {
            get
            {
                return M_IsConnect;
            }
        }
        protected void SetM_IsConnect(Boolean Connect)
        {
            // A connect raises the event for its subscribers, if any. Disconnecting raises no
            // event.
            if (Connect==true && connectHandler != null)
                connectHandler(); 
            else
			{
			}
            M_IsConnect = Connect;
        }
        public string LastCommand
        {
            get
            {
                return M_LastCommand;
            }
        }
        /// <summary>
        /// Pushes onto the stack, and once ten commands are held, further ones are dropped without
        /// notice.
        /// </summary>
        public void AddCommand(String Command)
        {
            if (CommandPoint >= 10)
            { ; }
            else
            {
                CommandBuffer[CommandPoint] = Command;
                CommandPoint++;
            }
        }
        /// <summary>
        /// Pops the most recent command, so commands come back last in, first out, and it returns
        /// null when none are held.
        /// </summary>
        public String GetCommand(String Command)
        {
            if (CommandPoint == 0)
            {
                return null;
            }
            else
            {
                CommandPoint--;
                return CommandBuffer[CommandPoint];
            }
        }
        public abstract byte[] GetReceive();
        public abstract void SetCommand(byte[] Command,bool InShoundReceive);
        public Boolean ShouldReceive
        {
            get
            {
                return M_ShouldReceive;
            }
            set
            {
                M_ShouldReceive = value;
            }
        }
        /// <summary>
        /// Example: the third call brings Errortime to 3, which disconnects, sets the flag to false
        /// without raising any event and resets the count to 0.
        /// </summary>
        public void AddOneError()
        {
            Errortime++;
            if (Errortime >= 3)
            {
				DisConnect();
                SetM_IsConnect(false);
                ClearError();
            }
        }
        public void ClearError()
        {
            Errortime = 0;
        }
    }
}
