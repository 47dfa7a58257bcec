/*
 * Checks that CarData_Telemetry keeps a fixed-length history per value and reports a median of
 * recent samples as the current value.
 */
using IxveTor.Data.Car;
using Xunit;

namespace IxveTor.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void HistoryKeepsTheMedianOfTheLastValues()
        {
            // The history holds 120 points, and SpeedStep starts at 28 before any sample.
            CarData_Telemetry telemetry = new CarData_Telemetry(120, 5);
            string changed = null;
            telemetry.PropertyChanged += (s, e) => changed = e.PropertyName;
            Assert.Equal(28, telemetry.SpeedStep);

            foreach (int value in new[] { 20, 20, 20, 90, 20 })
                telemetry.Add(CarDataTelemetry.SpeedStep, value);

            Assert.Equal(20, telemetry.SpeedStep);
            Assert.Equal(nameof(CarData_Telemetry.SpeedStep), changed);
            Assert.Equal(120, telemetry.SpeedStepPoints.Count);
            // The last five points fit a median over five values that starts filled with 28. After
            // the third 20 the window is 28, 28, 20, 20, 20, giving 20, and the single 90 never
            // moves it.
            Assert.Equal(new[] { 28, 28, 20, 20, 20 }, telemetry.SpeedStepPoints.GetRange(115, 5));

            // Unlike SpeedStep, a single Voltage sample does not change the reported Voltage.
            telemetry.Add(CarDataTelemetry.Voltage, 7400);
            Assert.Equal(0, telemetry.Voltage);
        }
    }
}
