/*
 * Drives the program's sensor classes through the static Device hub of Phidget22. Attaching and
 * detaching channels and setting ratios or temperatures raise the same events that hardware would,
 * and the tests record what the handlers and the messenger pass on. Pressure scaling, offset
 * averaging and the two Filter speeds are checked directly on the objects.
 */
using Phidget22;
using TelmeRo.InputDevices;
using TelmeRo.MathExtra;
using TelmeRo.Messages;
using TelmeRo.Models;
using Xunit;
using TemperatureSensor = TelmeRo.Models.TemperatureSensor;

namespace TelmeRo.Tests
{
    // Job 3: the hub's side of the Phidget22 stand-in plays the sensors
    public class SensorTests
    {
        [Fact]
        public void PhidgetManagerReportsVoltageRatioInputsAndNotTheHub()
        {
            var events = new List<(PhidgetEvent, int)>();
            var manager = new PhidgetManager { Handler = (phidgetEvent, hubPort) => events.Add((phidgetEvent, hubPort)) };

            Device.Attach(ChannelClass.Hub, 0);
            Device.Attach(ChannelClass.VoltageRatioInput, 1);
            Device.Detach(ChannelClass.VoltageRatioInput, 1);
            Device.Detach(ChannelClass.Hub, 0);
            // Clearing the handler stops attach and detach events from later tests reaching this
            // list.
            manager.Handler = null;

            // The hub's own attach and detach are not reported; only the voltage ratio input on
            // port 1 is.
            Assert.Equal(new[] { (PhidgetEvent.attach, 1), (PhidgetEvent.detach, 1) }, events);
        }

        [Fact]
        public void VoltageRatioSensorHandsOnTheFilteredRatiosOfItsPortAndZeroOnDetach()
        {
            var readings = new List<(double VoltageRatio, int Port)>();
            using var sent = new Received<SensorDataMessage>();
            var sensor = new VoltageRatioSensor("DifferentialPressureSensor", VoltageRatioSensorType.DifferentialPressureSensor, hubPort: 1)
            {
                Handler = (voltageRatio, port) => readings.Add((voltageRatio, port))
            };

            Device.Attach(ChannelClass.VoltageRatioInput, 1);
            Device.Attach(ChannelClass.VoltageRatioInput, 2);
            // Opened after both channels are attached. The sensor is tied to port 1, so the 0.5
            // set on port 2 never reaches its handler.
            sensor.Open();
            Device.SetVoltageRatio(1, 0.02);
            Device.SetVoltageRatio(1, 0.04);
            Device.SetVoltageRatio(2, 0.5);
            Device.Detach(ChannelClass.VoltageRatioInput, 1);
            Device.Detach(ChannelClass.VoltageRatioInput, 2);

            // The detach hands on a zero reading for its own port
            Assert.Equal(3, readings.Count);
            Assert.All(readings, reading => Assert.Equal(1, reading.Port));
            Assert.Equal(0.02, readings[0].VoltageRatio, 1e-7);
            // The first ratio passes straight through and the second is smoothed, so 0.04 pulls
            // the output only part of the way above 0.02.
            Assert.InRange(readings[1].VoltageRatio, 0.02001, 0.03);
            Assert.Equal(0.0, readings[2].VoltageRatio);
            // Only the two data readings are messaged; the zero handed on at detach is not.
            Assert.Equal(readings.Take(2), sent.Messages.Select(message => (message.Value.VoltageRatio, message.Value.Port)));
        }

        [Fact]
        public void PressureSensorScalesTheRatioAboveItsOffsetAndShowsKilopascals()
        {
            var texts = new List<string>();
            var sensor = new PressureSensor(new VoltageRatioSensor("DifferentialPressureSensor", VoltageRatioSensorType.DifferentialPressureSensor, hubPort: 1))
            {
                ScaleFactor = 118000.0,
                Offset = 0.01,
                Handler = text => texts.Add(text)
            };

            // (0.11 - 0.01) * 118000 = 11800 Pa, shown in kilopascals with two decimals as 11.80.
            sensor.VoltageRatio = 0.11;

            Assert.Equal(11800.0, sensor.Pressure_Pa, 1e-6);
            Assert.Equal(new[] { "11.80" }, texts);
        }

        [Fact]
        public void SetOffsetTakesTheAverageOfTheLastTenRatiosAndNeverGoesBelowZero()
        {
            var sensor = new PressureSensor(new VoltageRatioSensor("DifferentialPressureSensor", VoltageRatioSensorType.DifferentialPressureSensor, hubPort: 1));

            sensor.VoltageRatio = 0.9;
            sensor.VoltageRatio = 0.9;
            // The two 0.9 readings are older than the last ten, so they don't count: (0.001 + … +
            // 0.010) / 10 = 0.055 / 10 = 0.0055.
            for (int i = 1; i <= 10; i++)
            {
                sensor.VoltageRatio = i * 0.001;
            }
            sensor.SetOffset();
            Assert.Equal(0.0055, sensor.Offset, 1e-12);

            for (int i = 0; i < 10; i++)
            {
                // Ten readings of -0.002 average -0.002, which is clamped to an offset of 0.
                sensor.VoltageRatio = -0.002;
            }
            sensor.SetOffset();
            Assert.Equal(0.0, sensor.Offset);
        }

        [Fact]
        public void TemperatureSensorShowsDegreesFahrenheitUntilDetached()
        {
            var texts = new List<string>();
            var sensor = new TemperatureSensor("TemperatureSensor", 3) { Handler = text => texts.Add(text) };

            Device.Attach(ChannelClass.TemperatureSensor, 3);
            sensor.Open();
            // 20 °C * 9/5 + 32 = 68 °F. After the detach, the 30 °C reading produces no text.
            Device.SetTemperature(3, 20.0);
            Device.Detach(ChannelClass.TemperatureSensor, 3);
            Device.SetTemperature(3, 30.0);

            Assert.Equal(new[] { "68.00", "Detached" }, texts);
        }

        [Fact]
        public void FastFilterHoldsAConstantAndSettlesAfterAStepWhileTheSlowOneLags()
        {
            var fast = new Filter(true);
            var slow = new Filter(false);
            for (int i = 0; i < 100; i++)
            {
                // The fast filter returns the constant from its very first update.
                Assert.Equal(0.5, fast.update(0.5), 1e-5);
                slow.update(0.5);
            }

            double fastOutput = 0.0;
            double slowOutput = 0.0;
            for (int i = 0; i < 20; i++)
            {
                fastOutput = fast.update(1.0);
                slowOutput = slow.update(1.0);
            }
            Assert.Equal(1.0, fastOutput, 1e-3);
            // After twenty updates at the step, the fast filter is within 0.001 of 1.0 while the
            // slow one has barely left 0.5.
            Assert.InRange(slowOutput, 0.49, 0.6);

            for (int i = 0; i < 2000; i++)
            {
                fastOutput = fast.update(1.0);
                slowOutput = slow.update(1.0);
            }
            Assert.Equal(1.0, fastOutput, 1e-5);
            // After 2000 more updates, the slow filter also settles to within 0.01.
            Assert.Equal(1.0, slowOutput, 1e-2);
        }
    }
}
