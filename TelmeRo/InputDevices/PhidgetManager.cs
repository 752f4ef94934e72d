/*
 * Watches Phidget devices through a Phidget22 Manager and reports only voltage-ratio input
 * channels to the Handler delegate, as an attach or detach event with the channel's hub port. The
 * Manager is opened in the constructor, so Handler cannot yet be assigned. Any attach notification
 * raised before Handler is set is skipped by the null check. Hub_Detach closes the VintHub that
 * the caller assigned.
 */
using Phidget22;
using Phidget22.Events;

namespace TelmeRo.InputDevices
{
    public class PhidgetManager
    {
        private Manager _phidgetManager;
        private Hub _vintHub;

        public Hub VintHub
        {
            get { return _vintHub; }
            set { _vintHub = value; }
        }

        public PhidgetManagerEventHandler Handler;

        public delegate void PhidgetManagerEventHandler(PhidgetEvent phidgetEvent, int hubPort);

        public PhidgetManager()
        {
            _phidgetManager = new Manager();
            _phidgetManager.Attach += Manager_Attach;
            _phidgetManager.Detach += Manager_Detach;
            try
            {
                // If Open fails, the exception is swallowed. The manager stays unopened, raises no
                // attach events and reports nothing to the caller.
                _phidgetManager.Open();
            }
            catch (PhidgetException) { }

        }

        void Manager_Attach(object sender, ManagerAttachEventArgs e)
        {
            try
            {
                // Hub channels and every channel class other than VoltageRatioInput are ignored.
                // Phidget errors while reading channel properties are swallowed.
                if (e.Channel.ChannelClass != ChannelClass.Hub)
                {
                    if (e.Channel.ChannelClass == ChannelClass.VoltageRatioInput)
                    {
                        Handler?.Invoke(PhidgetEvent.attach, e.Channel.HubPort);
                    }
                }
            }
            catch (PhidgetException)
            {

            }

        }

        public void Manager_Detach(object sender, ManagerDetachEventArgs e)
        {

            try
            {
                if (e.Channel.ChannelClass != ChannelClass.Hub)
                {
                    if (e.Channel.ChannelClass == ChannelClass.VoltageRatioInput)
                    {
                        Handler?.Invoke(PhidgetEvent.detach, e.Channel.HubPort);
                    }
                }
            }
            catch (PhidgetException)
            {

            }
        }

        public void Hub_Attach(object sender, AttachEventArgs e)
        {
        }

        public void Hub_Detach(object sender, DetachEventArgs e)
        {
            // Closes whatever VintHub holds. If VintHub was never assigned, this throws
            // NullReferenceException.
            VintHub.Close();
        }
    }
}
