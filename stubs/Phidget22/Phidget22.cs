// Stand-in for the Phidget22 library (Phidget22.NET.dll) and the VINT hub and sensors behind it:
// no NuGet feed serves the library and no hub is plugged in here. It holds only the members that
// TelmeRo calls, and Device, the hub's side, which a test plays: channels of a class attach and
// detach on hub ports, and readings are handed to the channels opened there. Nothing attaches by
// itself: without Device calls the program runs and waits for its sensors, as with the hub unplugged.
// On the lab PC, reference the real Phidget22.NET.dll instead of this project.
using Phidget22.Events;

namespace Phidget22
{
    public enum ChannelClass
    {
        Hub,
        VoltageRatioInput,
        TemperatureSensor
    }

    public class PhidgetException : Exception
    {
        public PhidgetException(string message) : base(message)
        {
        }
    }

    public class Phidget
    {
        internal Phidget(ChannelClass channelClass)
        {
            ChannelClass = channelClass;
        }

        public ChannelClass ChannelClass { get; }
        public int HubPort { get; set; }
        public bool IsHubPortDevice { get; set; }

        public event EventHandler<AttachEventArgs> Attach;
        public event EventHandler<DetachEventArgs> Detach;

        /// <summary>Opens the channel and waits up to timeout ms for its device to be attached.</summary>
        public void Open(int timeout)
        {
            if (!Device.Open(this, timeout))
            {
                throw new PhidgetException("Timed out waiting for the channel to attach.");
            }
        }

        public void Close()
        {
            Device.Close(this);
        }

        internal void RaiseAttach() => Attach?.Invoke(this, new AttachEventArgs());
        internal void RaiseDetach() => Detach?.Invoke(this, new DetachEventArgs());
    }

    public class Hub : Phidget
    {
        public Hub() : base(ChannelClass.Hub)
        {
        }
    }

    public class VoltageRatioInput : Phidget
    {
        public VoltageRatioInput() : base(ChannelClass.VoltageRatioInput)
        {
        }

        public double SensorValueChangeTrigger { get; set; }
        public int DataInterval { get; set; }

        public event EventHandler<VoltageRatioInputVoltageRatioChangeEventArgs> VoltageRatioChange;

        internal void RaiseVoltageRatioChange(double voltageRatio) =>
            VoltageRatioChange?.Invoke(this, new VoltageRatioInputVoltageRatioChangeEventArgs(voltageRatio));
    }

    public class TemperatureSensor : Phidget
    {
        public TemperatureSensor() : base(ChannelClass.TemperatureSensor)
        {
        }

        public int DataInterval { get; set; }

        public event EventHandler<TemperatureSensorTemperatureChangeEventArgs> TemperatureChange;

        internal void RaiseTemperatureChange(double temperature) =>
            TemperatureChange?.Invoke(this, new TemperatureSensorTemperatureChangeEventArgs(temperature));
    }

    public class Manager
    {
        public event EventHandler<ManagerAttachEventArgs> Attach;
        public event EventHandler<ManagerDetachEventArgs> Detach;

        /// <summary>Starts reporting attaches and detaches, first those of the channels already attached.</summary>
        public void Open()
        {
            Device.Open(this);
        }

        internal void RaiseAttach(Phidget channel) => Attach?.Invoke(this, new ManagerAttachEventArgs(channel));
        internal void RaiseDetach(Phidget channel) => Detach?.Invoke(this, new ManagerDetachEventArgs(channel));
    }

    /// <summary>
    /// The hub's side of the stand-in: what is plugged into which port, and the readings it sends.
    /// Events are raised on the caller's thread, as the real library raises them on its own threads.
    /// </summary>
    public static class Device
    {
        private static readonly object _sync = new();
        private static readonly List<Phidget> _attachedChannels = new();
        private static readonly List<Phidget> _openChannels = new();
        private static readonly List<Manager> _openManagers = new();

        /// <summary>A channel of this class attaches on the hub port.</summary>
        public static void Attach(ChannelClass channelClass, int hubPort)
        {
            var channel = new Phidget(channelClass) { HubPort = hubPort };
            Manager[] managers;
            Phidget[] channels;
            lock (_sync)
            {
                _attachedChannels.Add(channel);
                managers = _openManagers.ToArray();
                channels = _openChannels.Where(open => IsSame(open, channel)).ToArray();
                Monitor.PulseAll(_sync);
            }
            foreach (var manager in managers)
            {
                manager.RaiseAttach(channel);
            }
            foreach (var open in channels)
            {
                open.RaiseAttach();
            }
        }

        /// <summary>The channel of this class on the hub port detaches.</summary>
        public static void Detach(ChannelClass channelClass, int hubPort)
        {
            Phidget channel;
            Manager[] managers;
            Phidget[] channels;
            lock (_sync)
            {
                channel = _attachedChannels.FirstOrDefault(attached => attached.ChannelClass == channelClass && attached.HubPort == hubPort);
                if (channel == null)
                {
                    return;
                }
                _attachedChannels.Remove(channel);
                managers = _openManagers.ToArray();
                channels = _openChannels.Where(open => IsSame(open, channel)).ToArray();
            }
            foreach (var manager in managers)
            {
                manager.RaiseDetach(channel);
            }
            foreach (var open in channels)
            {
                open.RaiseDetach();
            }
        }

        /// <summary>The voltage ratio input on the hub port reads this ratio (V/V).</summary>
        public static void SetVoltageRatio(int hubPort, double voltageRatio)
        {
            foreach (var input in Readers<VoltageRatioInput>(hubPort))
            {
                input.RaiseVoltageRatioChange(voltageRatio);
            }
        }

        /// <summary>The temperature sensor on the hub port reads this temperature (degrees C).</summary>
        public static void SetTemperature(int hubPort, double temperature)
        {
            foreach (var sensor in Readers<TemperatureSensor>(hubPort))
            {
                sensor.RaiseTemperatureChange(temperature);
            }
        }

        internal static void Open(Manager manager)
        {
            Phidget[] channels;
            lock (_sync)
            {
                _openManagers.Add(manager);
                channels = _attachedChannels.ToArray();
            }
            foreach (var channel in channels)
            {
                manager.RaiseAttach(channel);
            }
        }

        internal static bool Open(Phidget channel, int timeout)
        {
            lock (_sync)
            {
                var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                while (!_attachedChannels.Any(attached => IsSame(channel, attached)))
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(_sync, left))
                    {
                        return false;
                    }
                }
                _openChannels.Add(channel);
            }
            channel.RaiseAttach();
            return true;
        }

        internal static void Close(Phidget channel)
        {
            lock (_sync)
            {
                _openChannels.Remove(channel);
            }
        }

        private static T[] Readers<T>(int hubPort) where T : Phidget
        {
            lock (_sync)
            {
                return _openChannels.OfType<T>()
                    .Where(open => open.HubPort == hubPort && _attachedChannels.Any(attached => IsSame(open, attached)))
                    .ToArray();
            }
        }

        private static bool IsSame(Phidget a, Phidget b) => a.ChannelClass == b.ChannelClass && a.HubPort == b.HubPort;
    }
}

namespace Phidget22.Events
{
    public class AttachEventArgs : EventArgs
    {
    }

    public class DetachEventArgs : EventArgs
    {
    }

    public class ManagerAttachEventArgs : EventArgs
    {
        public ManagerAttachEventArgs(Phidget channel)
        {
            Channel = channel;
        }

        public Phidget Channel { get; }
    }

    public class ManagerDetachEventArgs : EventArgs
    {
        public ManagerDetachEventArgs(Phidget channel)
        {
            Channel = channel;
        }

        public Phidget Channel { get; }
    }

    public class VoltageRatioInputVoltageRatioChangeEventArgs : EventArgs
    {
        public VoltageRatioInputVoltageRatioChangeEventArgs(double voltageRatio)
        {
            VoltageRatio = voltageRatio;
        }

        public double VoltageRatio { get; }
    }

    public class TemperatureSensorTemperatureChangeEventArgs : EventArgs
    {
        public TemperatureSensorTemperatureChangeEventArgs(double temperature)
        {
            Temperature = temperature;
        }

        public double Temperature { get; }
    }
}
