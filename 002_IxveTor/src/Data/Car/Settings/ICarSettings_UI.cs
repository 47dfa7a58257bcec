/*
 * Contract for a settings page that loads, verifies and saves its values.
 */
namespace IxveTor.Data.Car.Settings
{
    public interface ICarSettings_UI
    {
        void Load();
        void Unload();

        bool Verify();

        bool SavePending { get; }
        void Save();
    }
}
