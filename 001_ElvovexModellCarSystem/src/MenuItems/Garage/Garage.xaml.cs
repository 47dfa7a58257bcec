/*
 * Shows the garage's cars as tiles in a stack panel and routes user actions and incoming radio
 * packets between those tiles, the car data in CarSystem.Garage, the decoder connections in
 * CarSystem.Master and the decoder dashboard. Each tile is registered in the panel's name scope
 * under the prefix plus its car address and is mirrored in the Tiles dictionary; LoadCars,
 * AddTile, RemoveTile, ChangeTileAddress and Tile_Delete keep the two in step. Tile clicks open
 * wizards or the dashboard, and dashboard buttons change the selected car's DCC state and send it
 * through CarSystem.Master.RF.Control, most of them only while DCC override is on. Packets arrive
 * through EventPacketHandler, possibly off the UI thread, so UI changes made from there go through
 * the Dispatcher. Deleting a car, changing its address and connecting a newly online decoder are
 * bracketed by SetSupervisor(false) and SetSupervisor(true).
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using MahApps.Metro.Controls;
using IxveTor;
using IxveTor.Communication;
using IxveTor.Data.Car;
using IxveTor.Controls.Tiles;
using IxveTor.Controls.Dialogs;
using _Elvovex_Modell__Car_System.Wizards;

namespace _Elvovex_Modell__Car_System.MenuItems.Garage
{
    /// <summary>
    /// Interaction logic for Garage.xaml
    /// </summary>
    public partial class Garage : UserControl, IMenuItem
    {
        #region Public events

        /// <summary>
        /// Tile_Selected raises this with the car address and then binds the dashboard's button
        /// events at once, so CarSystem.UI.Decoder.Dashboard must exist by the time it returns.
        /// </summary>
        public delegate void OpenDashboardEvent(object sender, GarageEventArgs e);
        public event OpenDashboardEvent OpenDashboard;

        /// <summary>
        /// Raised when the open car is clicked again or another car is selected, before the open
        /// car is deleted, re-addressed or updated, and from the packet handler when the selected
        /// car goes offline.
        /// </summary>
        public delegate void CloseDashboardEvent(object sender);
        public event CloseDashboardEvent CloseDashboard;

        #endregion

        #region Private member

        /// <summary>
        /// A tile's name is this prefix plus the decimal car address, e.g. address 12 gives
        /// carTile_12; FindName, RegisterName and UnregisterName all look tiles up by it.
        /// </summary>
        private const string TileNamePrefix = "carTile_";

        #endregion

        #region Properties

        /// <summary>
        /// Mirrors the tiles in carStackPanel by car address. AddTile and RemoveTile only touch the
        /// panel, so their callers update this dictionary themselves, and ChangeTileAddress rekeys
        /// it. LoadCars reads its keys to decide which tiles to add or drop.
        /// </summary>
        private Dictionary<int, CarTile> Tiles { get; set; } = new Dictionary<int, CarTile>();

        #endregion

        #region Constructor

        public Garage()
        {
            InitializeComponent();

            // Publishes this instance through CarSystem.UI.Garage.Main so other code can reach it;
            // constructing another Garage replaces the reference there.
            CarSystem.UI.Garage.Main = this;
        }

        #endregion

        #region Public

        /// <summary>
        /// Reconciles the tiles with the given cars in three passes: drop tiles whose address is
        /// gone, add tiles for new addresses, then refresh the tile of every car passed in.
        /// Example: with tiles for 3 and 5 and cars 5 and 7, tile 3 is removed, tile 7 is created,
        /// and 5 and 7 are refreshed. Surviving tiles keep their object and mode. It changes
        /// carStackPanel directly, so it has to run on the UI thread.
        /// </summary>
        public void LoadCars(Dictionary<int, CarData> cars)
        {
            // Both key lists are copies, so Tiles can be changed inside the loops without
            // disturbing the enumeration.
            List<int> currentTiles = Tiles.Keys.ToList();
            List<int> newTiles = cars.Keys.ToList();

            //cleanup (No more existing)
            for (int i = 0; i < currentTiles.Count; i++)
            {
                if (!newTiles.Contains(currentTiles[i]))
                {
                    RemoveTile(currentTiles[i]);
                    Tiles.Remove(currentTiles[i]);
                }
            }

            for (int i = 0; i < newTiles.Count; i++)
            {
                // Existing tiles are left as they are; only missing addresses get a new tile, and
                // AddTile reads that tile's data from CarSystem.Garage rather than from the cars
                // argument.
                if (!Tiles.ContainsKey(newTiles[i]))
                {
                    CarTile tile = AddTile(newTiles[i]);
                    Tiles.Add(newTiles[i], tile);
                }
            }

            //Refresh
            foreach (var car in cars)
                Tiles[car.Key].Refresh();
        }

        /// <summary>
        /// Finds the tile whose CarAddress text equals the decimal address by scanning
        /// carStackPanel on the UI thread. Dispatcher.Invoke waits for the search, so the packet
        /// thread can call this and still get the result back directly. Returns null when no tile
        /// matches or when the invoke throws.
        /// </summary>
        private CarTile GetTile(int carAddress)
        {
            CarTile tile = null;
            try
            {
                //查找对应tile对象
                Dispatcher.Invoke(delegate
                {
                    foreach (object child in carStackPanel.Children)
                    {
                        CarTile t = child as CarTile;
                        // The match compares text, so a tile's CarAddress must read exactly as
                        // int.ToString() writes the number, without leading zeros.
                        if (t != null && t.CarAddress == carAddress.ToString())
                        {
                            tile = t;
                            break;
                        }
                    }
                });
            }
            catch
            {
                return null;
            }
            return tile;
        }

        /// <summary>
        /// Builds a tile from CarSystem.Garage.GetCarData for the address, wires its events to this
        /// control's handlers, appends it to the panel and registers its name. It does not touch
        /// Tiles; LoadCars stores the returned tile there.
        /// </summary>
        public CarTile AddTile(int carAddress)
        {
            string tileName = TileNamePrefix + carAddress;

            // Any tile already registered under this name is removed first, because RegisterName
            // throws when a name is already taken in the scope, so a second add for the same
            // address would otherwise fail.
            if (carStackPanel.FindName(tileName) != null)
            {
                carStackPanel.Children.Remove((CarTile)carStackPanel.FindName(tileName));
                carStackPanel.UnregisterName(tileName);
            }

            CarTile tile = new CarTile(CarSystem.Garage.GetCarData(carAddress));
            tile.Name = tileName;

            // Every tile gets the same handlers; each handler recovers its car from the sending
            // tile's CarAddress.
            tile.Select += Tile_Selected;
            tile.Update += Tile_Update;
            tile.ChangeAddress += Tile_ChangeAddress;
            tile.Delete += Tile_Delete;
            tile.RightButtonClick += Tile_RightButtonClick;

            tile.OverrideDCC_ButtonClicked += Tile_DCCOverrideButtonClicked;
            tile.Lights_ButtonClicked += Tile_LightStateButtonClicked;

            // The tile goes to the end of the panel; the packet handler's reordering later places
            // it by online state and address.
            carStackPanel.Children.Add(tile);
            carStackPanel.RegisterName(tileName, tile);
            return tile;
        }

        #endregion

        #region Tile callbacks
        /// <summary>
        /// Asks for confirmation, then removes the car: closes its dashboard if it is open, drops
        /// the tile and its Tiles entry, deletes the car data, disconnects the decoder, removes the
        /// car from the stored list and saves that list. Cancel on the dialog leaves everything
        /// unchanged.
        /// </summary>
        private async void Tile_Delete(object sender, RoutedEventArgs e)
        {
            var deleteButtonPressed = OverlayDialog.Display((MetroWindow)Application.Current.MainWindow,
                                                            (OverlayDialogConfig)this.TryFindResource("Garage_ErrorDialog_DeleteConfirmation"));

            if (ControlButton.Cancel == deleteButtonPressed)
                return;

            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                // CarAddress is text; Convert.ToInt32 turns it back into the int key used by Cars,
                // Tiles and the decoder list.
                int carAddress = Convert.ToInt32(tile.CarAddress);

                var car = CarSystem.Garage.Cars[carAddress];

                if (CarSystem.Garage.SelectedAddress != null && carAddress == CarSystem.Garage.SelectedAddress)
                    CloseDashboard?.Invoke(this);

                // Supervision stays off until the car is gone from the garage, the decoder
                // connections and the saved list, and is switched back on afterwards.
                CarSystem.Master.SetSupervisor(false);

                RemoveTile(carAddress);
                Tiles.Remove(carAddress);
                CarSystem.Garage.DeleteCar(carAddress);
                CarSystem.Master.DisconnectDecoder(carAddress);
                CarSystem.Master.DeleteGarageCar(carAddress);
                CarSystem.Master.SaveGarageCars();                

                CarSystem.Master.SetSupervisor(true);
            }
        }
        /// <summary>
        /// Changes a car's decoder address through AddressChangeWizard. For an offline car or one
        /// without a decoder connection it only closes an open dashboard. Once an address is
        /// chosen, the decoder is given it, saves and resets, the connection moves to the new
        /// address and is initialized, and the garage data, tile and stored list follow, all on a
        /// worker task while the overlay stays on.
        /// </summary>
        private async void Tile_ChangeAddress(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                //Get carAddress
                int carAddress = Convert.ToInt32(tile.CarAddress);

                //CarData
                var car = CarSystem.Garage.Cars[carAddress];

                if (CarSystem.Garage.SelectedAddress != null && carAddress == CarSystem.Garage.SelectedAddress)
                    CloseDashboard?.Invoke(this);

                //Decoder is online
                if (car.Online)
                {
                    //Decoder doesn't exist
                    if (!CarSystem.Master.Decoder.ContainsKey(carAddress))
                        return;

                    // The wizard reports a chosen address through NewAddress; null leaves the
                    // car's address as it is.
                    AddressChangeWizard wizard = new AddressChangeWizard(car)
                    {
                        Owner = CarSystem.UI.MainWindow,
                    };

                    // The overlay is switched on around each modal dialog and off again once
                    // ShowDialog returns.
                    CarSystem.UI.MainWindow.OverlayEnabled = true;
                    wizard.ShowDialog();
                    CarSystem.UI.MainWindow.OverlayEnabled = false;

                    if (wizard.NewAddress != null) //set new address
                    {
                        CarSystem.UI.MainWindow.OverlayEnabled = true;

                        // The decoder work runs on a worker thread so the window stays responsive;
                        // only ChangeTileAddress is sent back to the UI thread, because it touches
                        // carStackPanel.
                        await Task.Run(() =>
                        {
                            //New address
                            ushort newAddress = (ushort)wizard.NewAddress.Value;                                  

                            // The order of these steps matters: the decoder is still reached under
                            // the old address for setting, saving and resetting, and a connection
                            // under the new address is opened only after DisconnectDecoder.
                            CarSystem.Master.SetSupervisor(false);

                            // Remove stored car
                            CarSystem.Master.DeleteGarageCar(carAddress);

                            //Set new decoder address
                            CarSystem.Master.Decoder[carAddress].Settings.DCC_Address(DataDir.Set, newAddress);                           

                            //Save to decoder
                            CarSystem.Master.Decoder[carAddress].Settings.Save(Controller_DEC_Settings.Settings.DCC_Address);

                            //Reset decoder
                            CarSystem.Master.Decoder[carAddress].General.Reset();

                            //Disconnect from decoder
                            CarSystem.Master.DisconnectDecoder(carAddress);

                            //Establish new connection
                            CarSystem.Master.ConnectDecoder(newAddress);
                            //initialize
                            CarSystem.Master.Decoder[newAddress].Initialize();

                            //Change carAddress
                            CarSystem.Garage.ChangeAddress(carAddress, wizard.NewAddress.Value);

                            //remove tile from dic & add for new addr
                            Dispatcher.Invoke(() => ChangeTileAddress(carAddress, newAddress));

                            // Store decoders
                            CarSystem.Master.AddGarageCar(newAddress);
                            CarSystem.Master.SaveGarageCars();

                            CarSystem.Master.SetSupervisor(true);
                            return true;
                        });

                        CarSystem.UI.MainWindow.OverlayEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Starts a decoder update for an online car with a decoder connection. A decoder in
        /// UpdatePending goes through OpenUpdateDialog, which can also set the tile to Ready; any
        /// other state opens DecoderUpdateWizard directly. An open dashboard for the car is closed
        /// first, even when the car then turns out to be offline.
        /// </summary>
        private async void Tile_Update(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                int carAddress = Convert.ToInt32(tile.CarAddress);

                // Car
                var car = CarSystem.Garage.Cars[carAddress];

                if (CarSystem.Garage.SelectedAddress != null && carAddress == CarSystem.Garage.SelectedAddress)
                    CloseDashboard?.Invoke(this);

                if (car.Online)
                {
                    //Decoder doesn't exist
                    if (!CarSystem.Master.Decoder.ContainsKey(carAddress))
                        return;

                    if (CarSystem.Master.Decoder[carAddress].Status.OpState == OpState.UpdatePending)
                    {
                        OpenUpdateDialog(car);
                    }
                    else
                    {
                        Window wizard = new DecoderUpdateWizard(car)
                        {
                            Owner = CarSystem.UI.MainWindow,
                        };

                        CarSystem.UI.MainWindow.OverlayEnabled = true;
                        wizard.ShowDialog();
                        CarSystem.UI.MainWindow.OverlayEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the named tile from the panel and frees its name, ignoring a missing tile; the
        /// Tiles entry is left to the caller.
        /// </summary>
        private void RemoveTile(int carAddress)
        {
            string tileName = TileNamePrefix + carAddress;

            if (carStackPanel.FindName(tileName) != null)
            {
                carStackPanel.Children.Remove((CarTile)carStackPanel.FindName(tileName));
                carStackPanel.UnregisterName(tileName);
            }
        }
        /// <summary>
        /// Moves an existing tile to a new address without recreating it: its name-scope entry,
        /// Tiles key, Name and car data all switch over. It must run on the UI thread, and
        /// CarSystem.Garage must already hold the car under the new address, which
        /// Tile_ChangeAddress ensures by calling ChangeAddress first. With no tile under the old
        /// name, nothing changes.
        /// </summary>
        private void ChangeTileAddress(int carAddress, int newAddress)
        {
            string tileName = TileNamePrefix + carAddress;
            string newTileName = TileNamePrefix + newAddress;

            CarTile tile = (CarTile)carStackPanel.FindName(tileName);

            if (tile == null)
                return;

            // The old name is freed so that a later AddTile for the old address does not find this
            // tile and remove it.
            carStackPanel.UnregisterName(tileName);
            carStackPanel.RegisterName(newTileName, tile);
            // LoadCars then finds the tile under the new address and keeps it (with its mode).
            Tiles.Remove(carAddress);
            Tiles[newAddress] = tile;

            tile.Name = newTileName;
            tile.SetCarData(CarSystem.Garage.Cars[newAddress]);
        }

        /// <summary>
        /// Shows DecoderUpdateWizard for a car and, when the wizard ends with Info_DecoderExists,
        /// sets that car's tile to Ready and refreshes it. The overlay stays on until that tile
        /// work is done.
        /// </summary>
        private void OpenUpdateDialog(CarData carData)
        {
            DecoderUpdateWizard wizard = new DecoderUpdateWizard(carData)
            {
                Owner = CarSystem.UI.MainWindow,
            };

            CarSystem.UI.MainWindow.OverlayEnabled = true;
            wizard.ShowDialog();

            if (wizard.UpdaterResult == UpdaterResult.Info_DecoderExists)
            {
                var tile = GetTile(carData.Address);
                if (tile != null)
                {
                    tile.Mode = CarTileMode.Ready;
                    tile.Refresh();
                }
            }

            CarSystem.UI.MainWindow.OverlayEnabled = false;
        }

        /// <summary>
        /// Toggles the dashboard for an online car that has a decoder connection. Clicking the car
        /// whose dashboard is open closes it; clicking another car closes the open one first and
        /// then opens the new one. A decoder in UpdatePending gets the update dialog instead of the
        /// dashboard.
        /// </summary>
        private void Tile_Selected(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                int carAddress = Convert.ToInt32(tile.CarAddress);

                var car = CarSystem.Garage.Cars[carAddress];

                if (!car.Online)
                    return;

                //Decoder doesn't exist
                if (!CarSystem.Master.Decoder.ContainsKey(carAddress))
                    return;

                if (CarSystem.Garage.SelectedAddress != null)
                {
                    if (CarSystem.Garage.SelectedAddress == carAddress)
                    {
                        CloseDashboard?.Invoke(this);
                        return;
                    }
                    else
                        CloseDashboard?.Invoke(this);
                }

                if (CarSystem.Master.Decoder[carAddress].Status.OpState == OpState.UpdatePending)
                {
                    OpenUpdateDialog(car);
                }
                else
                {
                    // After OpenDashboard the dashboard's button events are removed and added
                    // again. Removing a handler that is not subscribed does nothing, so each
                    // handler stays subscribed exactly once however often cars are selected. The
                    // handlers act on SelectedAddress, so one subscription serves whichever car is
                    // open.
                    OpenDashboard?.Invoke(this, new GarageEventArgs { CarAddress = carAddress });

                    //unbind
                    CarSystem.UI.Decoder.Dashboard.FunctionButtonClicked -= Dashboard_FunctionButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.LightStateButtonClicked -= Dashboard_LightStateButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.DCCOverrideButtonClicked -= Dashboard_DCCOverrideButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.ResetButtonClicked -= Dashboard_ResetButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.EmergencyStopButtonClicked -= Dashboard_EmergencyStopButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.SpeedStepArcClicked -= Dashboard_SpeedStepArcClicked;
                    CarSystem.UI.Decoder.Dashboard.DirArrowClicked -= Dashboard_DirArrowClicked;

                    //bind
                    CarSystem.UI.Decoder.Dashboard.FunctionButtonClicked += Dashboard_FunctionButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.LightStateButtonClicked += Dashboard_LightStateButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.DCCOverrideButtonClicked += Dashboard_DCCOverrideButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.ResetButtonClicked += Dashboard_ResetButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.EmergencyStopButtonClicked += Dashboard_EmergencyStopButtonClicked;
                    CarSystem.UI.Decoder.Dashboard.SpeedStepArcClicked += Dashboard_SpeedStepArcClicked;
                    CarSystem.UI.Decoder.Dashboard.DirArrowClicked += Dashboard_DirArrowClicked;
                }
            }
        }

        /// <summary>
        /// Opens CarActionWizard for a car and carries out the chosen action. An online car whose
        /// decoder is in UpdatePending gets the update dialog instead, an online car without a
        /// decoder connection gets no dialog at all, and an offline car still reaches the wizard.
        /// </summary>
        private async void Tile_RightButtonClick(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                int carAddress = Convert.ToInt32(tile.CarAddress);

                var car = CarSystem.Garage.Cars[carAddress];

                if (car.Online)
                {
                    //Decoder doesn't exist
                    if (!CarSystem.Master.Decoder.ContainsKey(carAddress))
                        return;

                    if (CarSystem.Master.Decoder[carAddress].Status.OpState == OpState.UpdatePending)
                    {
                        OpenUpdateDialog(car);
                        return;
                    }                    
                }

                CarActionWizard wizard = new CarActionWizard(car)
                {
                    Owner = CarSystem.UI.MainWindow,
                };

                CarSystem.UI.MainWindow.OverlayEnabled = true;
                wizard.ShowDialog();
                CarSystem.UI.MainWindow.OverlayEnabled = false;

                // An action without a case here leaves everything as it is.
                switch (wizard.CloseAction)
                {
                    case CarActionWizard.Actions.Export:
                        // Export asks for a target file behind its own overlay; cancelling the
                        // file dialog does nothing, and a false result from ExportSettings shows a
                        // message.
                        SaveFileDialog saveFileDialog = new SaveFileDialog
                        {
                            Filter = "Einstellungs-Datei (*.ElvovexCar)|*.ElvovexCar",
                            AddExtension = true,
                            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        };

                        CarSystem.UI.MainWindow.OverlayEnabled = true;
                        bool fileChosen = saveFileDialog.ShowDialog(CarSystem.UI.MainWindow) == true;
                        CarSystem.UI.MainWindow.OverlayEnabled = false;

                        if (fileChosen && !car.ExportSettings(saveFileDialog.FileName))
                            MessageBox.Show("Save failed");
                    break;

                    // The other actions are the tile's own jobs; Abort does nothing.
                    case CarActionWizard.Actions.Address:
                        // These calls reuse the tile's own handlers with the same tile and event
                        // args, so the online, decoder and confirmation checks of those handlers
                        // still apply.
                        Tile_ChangeAddress(tile, e);
                    break;

                    case CarActionWizard.Actions.Update:
                        Tile_Update(tile, e);
                    break;

                    // Control opens the car's dashboard, and leaves it open when it already is.
                    case CarActionWizard.Actions.Control:
                        // Without this check, Tile_Selected on the open car would close its
                        // dashboard; with no selection, null differs from the address, so the
                        // dashboard opens.
                        if (CarSystem.Garage.SelectedAddress != carAddress)
                            Tile_Selected(tile, e);
                    break;

                    case CarActionWizard.Actions.Delete:
                        Tile_Delete(tile, e);
                    break;
                }
            }
        }

        /// <summary>
        /// Flips the car's DCC override and reports it to CarSystem.Master. When switching on for a
        /// car with a decoder connection, it also sends a stopped target state at once. The
        /// dashboard, if it shows this car, and the tile are then updated on the UI thread.
        /// Addresses not in the garage are ignored.
        /// </summary>
        private void ToggleDCCOverride(int address)
        {
            if (CarSystem.Garage.Contains(address))
            {
                CarSystem.Garage.Cars[address].DCC.Override = !CarSystem.Garage.Cars[address].DCC.Override;
                CarSystem.Master.SetDCCOverride(address, CarSystem.Garage.Cars[address].DCC.Override);

                // Only switching override on sends a state packet here; switching it off sends
                // none from this method.
                if (CarSystem.Garage.Cars[address].DCC.Override && CarSystem.Master.Decoder.ContainsKey(address))
                {
                    // Reset target direction and speed
                    CarSystem.Garage.Cars[address].DCC.DirT = 1;
                    CarSystem.Garage.Cars[address].DCC.SpeedT = 0;

                    CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);
                }

                // BeginInvoke queues the dashboard change without waiting for the UI thread to run
                // it.
                if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == address)
                    Dispatcher.BeginInvoke(new Action(() => { CarSystem.UI.Decoder.Dashboard.DCCOverride = CarSystem.Garage.Cars[address].DCC.Override; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);

                var tile = GetTile(address);
                if (tile == null)
                    return;

                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Flips the car's light state and sends the car's current target speed, direction and
        /// function word through the radio control. Both callers check first that the car is known
        /// and under DCC override. The dashboard, if it shows this car, and the tile are then
        /// updated on the UI thread.
        /// </summary>
        private void ToggleLightState(int address)
        {
            if(CarSystem.Garage.Contains(address))
            {
                CarSystem.Garage.Cars[address].DCC.LightState = !CarSystem.Garage.Cars[address].DCC.LightState;

                CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);

                if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == address)
                    Dispatcher.BeginInvoke(new Action(() => { CarSystem.UI.Decoder.Dashboard.LightState = CarSystem.Garage.Cars[address].DCC.LightState; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);

                var tile = GetTile(address);
                if (tile == null)
                    return;

                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// A light click on a tile is ignored unless the car is in the garage and under DCC
        /// override.
        /// </summary>
        private void Tile_LightStateButtonClicked(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                int carAddress = Convert.ToInt32(tile.CarAddress);

                if (CarSystem.Garage.Contains(carAddress) && CarSystem.Garage.Cars[carAddress].DCC.Override)
                    ToggleLightState(carAddress);
            }
        }
        /// <summary>
        /// Toggles override from the tile without checking the online state; ToggleDCCOverride
        /// sends the stop packet only when a decoder connection exists.
        /// </summary>
        private void Tile_DCCOverrideButtonClicked(object sender, RoutedEventArgs e)
        {
            // Cast sender as CarTile
            CarTile tile = sender as CarTile;

            if (tile != null)
            {
                int carAddress = Convert.ToInt32(tile.CarAddress);

                ToggleDCCOverride(carAddress);
            }
        }

        #endregion

        #region Dashboard Callbacks

        /// <summary>
        /// Each dashboard handler acts on CarSystem.Garage.SelectedAddress and does nothing when no
        /// car is selected.
        /// </summary>
        private void Dashboard_DCCOverrideButtonClicked(object sender)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;
                ToggleDCCOverride(address);
            }
        }
        private void Dashboard_LightStateButtonClicked(object sender)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (CarSystem.Garage.Contains(address) && CarSystem.Garage.Cars[address].DCC.Override)
                    ToggleLightState(address);
            }
        }
        /// <summary>
        /// Toggles function bit buttonID with XOR: for buttonID 3 the mask is 1U &lt;&lt; 3 = 8, so
        /// Functions 0x01 becomes 0x09 and a second click brings it back to 0x01. Without override
        /// nothing changes or is sent, but the dashboard and tile are still resynced with the
        /// stored value.
        /// </summary>
        private void Dashboard_FunctionButtonClicked(object sender, int buttonID)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (CarSystem.Garage.Contains(address) && CarSystem.Garage.Cars[address].DCC.Override)
                {
                    CarSystem.Garage.Cars[address].DCC.Functions ^= 1U << buttonID;
                    CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);
                }

                if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == address)
                    Dispatcher.BeginInvoke(new Action(() => { CarSystem.UI.Decoder.Dashboard.Functions = CarSystem.Garage.Cars[address].DCC.Functions; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);

                var tile = GetTile(address);
                if (tile == null)
                    return;

                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// (DirT + 1) % 2 flips the target direction between 0 and 1: 1 becomes 0, and 0 becomes 1.
        /// </summary>
        private void Dashboard_DirArrowClicked(object sender)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (CarSystem.Garage.Contains(address) && CarSystem.Garage.Cars[address].DCC.Override)
                {
                    CarSystem.Garage.Cars[address].DCC.DirT = (CarSystem.Garage.Cars[address].DCC.DirT + 1) % 2;
                    CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);
                }

                if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == address)
                    Dispatcher.BeginInvoke(new Action(() => { CarSystem.UI.Decoder.Dashboard.DirT = CarSystem.Garage.Cars[address].DCC.DirT; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);

                var tile = GetTile(address);
                if (tile == null)
                    return;

                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Stores the clicked target speed step as given and sends it under override; the dashboard
        /// then shows the stored value, which stays unchanged when override is off.
        /// </summary>
        private void Dashboard_SpeedStepArcClicked(object sender, int speedT)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (CarSystem.Garage.Contains(address) && CarSystem.Garage.Cars[address].DCC.Override)
                {
                    CarSystem.Garage.Cars[address].DCC.SpeedT = speedT;
                    CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);
                }

                if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == address)
                    Dispatcher.BeginInvoke(new Action(() => { CarSystem.UI.Decoder.Dashboard.SpeedStepT = CarSystem.Garage.Cars[address].DCC.SpeedT; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);

                var tile = GetTile(address);
                if (tile == null)
                    return;

                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Works with or without override: override is switched on first if needed, which already
        /// sends a stopped state for a connected decoder, and then target speed 0 and direction 1
        /// are stored and sent in every case. Apart from what ToggleDCCOverride updates, neither
        /// the dashboard nor the tile is refreshed here.
        /// </summary>
        private void Dashboard_EmergencyStopButtonClicked(object sender)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (!CarSystem.Garage.Contains(address))
                    return;
                if (!CarSystem.Garage.Cars[address].DCC.Override)
                    ToggleDCCOverride(address);                

                CarSystem.Garage.Cars[address].DCC.SpeedT = 0;
                CarSystem.Garage.Cars[address].DCC.DirT = 1;
                CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);                
            }
        }
        /// <summary>
        /// Under override only, sets target speed 0 and direction 1, clears all function bits and
        /// sends the state; without override it does nothing. No dashboard or tile refresh follows
        /// here.
        /// </summary>
        private void Dashboard_ResetButtonClicked(object sender)
        {
            if (CarSystem.Garage.SelectedAddress != null)
            {
                int address = (int)CarSystem.Garage.SelectedAddress;

                if (CarSystem.Garage.Contains(address) && CarSystem.Garage.Cars[address].DCC.Override)
                {
                    CarSystem.Garage.Cars[address].DCC.SpeedT = 0;
                    CarSystem.Garage.Cars[address].DCC.DirT = 1;
                    CarSystem.Garage.Cars[address].DCC.Functions = 0;
                    CarSystem.Master.RF.Control.Garage_Car_DCC(DataDir.Set, (ushort)address, CarSystem.Garage.Cars[address].DCC.SpeedDirT, CarSystem.Garage.Cars[address].DCC.Functions);
                }
            }
        }

        #endregion

        #region IMenuItem Interface

        /// <summary>
        /// Part of IMenuItem; refreshes every CarTile in the panel so it shows the current car
        /// data, and skips children of other types.
        /// </summary>
        public void Load()
        {
            foreach (object child in carStackPanel.Children)
            {
                CarTile t = child as CarTile;

                if (t != null)
                    t.Refresh();
            }
        }
        public void Unload()
        { }
        #endregion

        #region Decoder Event Handling
        /// <summary>
        /// Applies one decoder packet to the car's data and its tile. The command byte selects one
        /// of four cases, and any other command changes nothing. Three flags collect the follow-up
        /// work: updateTile is null for no online change, true when the car came online and false
        /// when it went offline; updateDashboard asks for a tile refresh; updateOrder asks for the
        /// panel to be re-sorted. This may run off the UI thread, so UI work is queued through the
        /// Dispatcher.
        /// </summary>
        public void DecoderRF_EventHandler(DataPacket packet, CarTile tile)
        {
            // Only the low 12 bits of the source address name the car, e.g. 0x1005 gives car 5.
            // Cars[carAddress] assumes the car exists, which EventPacketHandler checks before
            // calling.
            int carAddress = packet.SrcAddress & 0x0FFF;

            bool? updateDashboard = null, updateTile = null;
            bool updateOrder = false;

            switch (packet.Command)
            {
                // Heartbeat / Status
                case 0x00:
                    // A status packet from a car marked offline also counts as coming online and
                    // sets the same flags as command 0x01.
                    if (!CarSystem.Garage.Cars[carAddress].Online)
                    {
                        CarSystem.Garage.Cars[carAddress].Online = true;
                        updateTile = true;
                        updateOrder = true;
                    }

                    // Packet decoding
                    // DIR/SPEED
                    int dccDirT_new = (packet.Data[0] >> 5) & 0x01;
                    // Bytes 0 and 1 share a layout: bit 5 is the direction and bits 0 to 4 the
                    // speed step (0 to 31), the target in byte 0 and the current value in byte 1.
                    // Example: 0x2A gives direction 1 and speed 10.
                    int dccSpeedT_new = packet.Data[0] & 0x1F;
                    int dccDirC_new = (packet.Data[1] >> 5) & 0x01;
                    int dccSpeedC_new = packet.Data[1] & 0x1F;

                    // FUNCTIONS
                    uint functions = (uint)packet.Data[2] |
                                     ((uint)packet.Data[3] << 8) |
                                     ((uint)packet.Data[4] << 16) |
                                     ((uint)packet.Data[5] << 24);

                    // Decoder range
                    int range = packet.Data[6];

                    // Temperature
                    int telemetry_cpu_temp = packet.Data[7] & 0x7F;

                    // Voltage
                    int telemetry_voltage = (((packet.Data[0] >> 6) & 0x03) | ((packet.Data[1] >> 4) & 0x0C));
                    // Bytes 2 to 5 form the function word low byte first (Data[2]=0x01,
                    // Data[3]=0x02 gives 0x0201), byte 6 is stored as the range, and the
                    // temperature is the low 7 bits of byte 7. The 4-bit voltage value takes its
                    // low two bits from bits 6-7 of byte 0 and its high two from bits 6-7 of byte
                    // 1: Data[0]=0xC0 and Data[1]=0x80 give 3 | 8 = 11.
                    CarSystem.Garage.Cars[carAddress].Telemetry.Add(CarDataTelemetry.Voltage, telemetry_voltage);
                    CarSystem.Garage.Cars[carAddress].Telemetry.Add(CarDataTelemetry.CPUTemp, telemetry_cpu_temp);

                    // The decoded values overwrite the stored DCC state, so a target set from the
                    // dashboard is replaced by whatever the decoder reports next.
                    CarSystem.Garage.Cars[carAddress].DCC.DirT = dccDirT_new;
                    CarSystem.Garage.Cars[carAddress].DCC.SpeedT = dccSpeedT_new;
                    CarSystem.Garage.Cars[carAddress].DCC.DirC = dccDirC_new;
                    CarSystem.Garage.Cars[carAddress].DCC.SpeedC = dccSpeedC_new;
                    CarSystem.Garage.Cars[carAddress].DCC.Functions = functions;
                    CarSystem.Garage.Cars[carAddress].ACC.Range = range;

                    // Calculate distance in cm
                    int distance_cm = 28 + ((dccSpeedC_new * ((dccDirC_new > 0) ? 1 : -1)));
                    // distance_cm is 28 plus the current speed step, signed by the current
                    // direction: speed 10 with DirC 1 gives 38, and with DirC 0 gives 18.
                    CarSystem.Garage.Cars[carAddress].Telemetry.Add(CarDataTelemetry.Distance, distance_cm);

                    // Every status packet refreshes the tile, and also the dashboard when it shows
                    // this car.
                    updateDashboard = true;

                    // Update dashboard
                    if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == carAddress && updateDashboard != null)
                    {
                        // The dashboard is updated only for the selected car, on the UI thread
                        // without waiting, from the values stored just above.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // DCC
                            CarSystem.UI.Decoder.Dashboard.SpeedStepC = CarSystem.Garage.Cars[carAddress].DCC.SpeedC;
                            CarSystem.UI.Decoder.Dashboard.SpeedStepT = CarSystem.Garage.Cars[carAddress].DCC.SpeedT;
                            CarSystem.UI.Decoder.Dashboard.DirC = CarSystem.Garage.Cars[carAddress].DCC.DirC;
                            CarSystem.UI.Decoder.Dashboard.DirT = CarSystem.Garage.Cars[carAddress].DCC.DirT;
                            CarSystem.UI.Decoder.Dashboard.Functions = CarSystem.Garage.Cars[carAddress].DCC.Functions;
                            CarSystem.UI.Decoder.Dashboard.LightState = CarSystem.Garage.Cars[carAddress].DCC.LightState;
                            CarSystem.UI.Decoder.Dashboard.DCCOverride = CarSystem.Garage.Cars[carAddress].DCC.Override;

                            // ACC
                            CarSystem.UI.Decoder.Dashboard.Range = CarSystem.Garage.Cars[carAddress].ACC.RelativeRange;

                            // The speed and motor values come from SelectedCar's settings; any
                            // exception from these lookups shows no speed and a motor value of 0
                            // instead. MotorVoltage is the mapping entry for the current speed
                            // step as a percentage of 48, taken from F when DirC is above 0 and
                            // from B otherwise: an entry of 24 gives 50.
                            try
                            {
                                CarSystem.UI.Decoder.Dashboard.RealWorldSpeed = CarSystem.Garage.SelectedCar.Settings.MotorProfile.CalculateRealWorldSpeed();

                                if (CarSystem.Garage.Cars[carAddress].DCC.DirC > 0)
                                    CarSystem.UI.Decoder.Dashboard.MotorVoltage = (int)((CarSystem.Garage.SelectedCar.Settings.MotorMapping.F[dccSpeedC_new] / 48.0 /* 48=MAX. Speed F */) * 100);
                                else
                                    CarSystem.UI.Decoder.Dashboard.MotorVoltage = (int)((CarSystem.Garage.SelectedCar.Settings.MotorMapping.B[dccSpeedC_new] / 48.0 /* 48=MAX. Speed B */) * 100);
                            }
                            catch
                            {
                                CarSystem.UI.Decoder.Dashboard.RealWorldSpeed = null;
                                CarSystem.UI.Decoder.Dashboard.MotorVoltage = 0;
                            }

                            // Telemetry
                            CarSystem.UI.Decoder.Dashboard.Battery = CarSystem.Garage.Cars[carAddress].Telemetry.Voltage;
                            CarSystem.UI.Decoder.Dashboard.Temperature = CarSystem.Garage.Cars[carAddress].Telemetry.CPUTemp;
                        }), System.Windows.Threading.DispatcherPriority.Normal);
                    }
                    break;

                // CarOnline
                case 0x01:
                    // Marks the car online and flags tile and order updates; a car that is already
                    // online causes no change.
                    if (!CarSystem.Garage.Cars[carAddress].Online)
                    {
                        CarSystem.Garage.Cars[carAddress].Online = true;
                        updateTile = true;
                        updateOrder = true;
                    }
                    break;

                // CarOffline
                case 0x02:
                    // The offline handling below runs even when the car was already offline, so
                    // defaults are reset and the decoder is disconnected every time; only the tile
                    // and order flags depend on an actual change.
                    if (CarSystem.Garage.Cars[carAddress].Online)
                    {
                        CarSystem.Garage.Cars[carAddress].Online = false;
                        updateTile = false;
                        updateOrder = true;
                    }

                    // Dispatcher.Invoke closes the dashboard synchronously, so it is gone before
                    // the car's values are reset below.
                    if (CarSystem.Garage.SelectedAddress != null && CarSystem.Garage.SelectedAddress == carAddress)
                        Dispatcher.Invoke(new Action(() => { CloseDashboard?.Invoke(this); }));

                    // Set to default values
                    CarSystem.Garage.Cars[carAddress].DCC.DirT = 0;
                    CarSystem.Garage.Cars[carAddress].DCC.SpeedT = 0;
                    CarSystem.Garage.Cars[carAddress].DCC.DirC = 0;
                    CarSystem.Garage.Cars[carAddress].DCC.SpeedC = 0;
                    CarSystem.Garage.Cars[carAddress].DCC.Functions = 0;
                    // The range goes to 255 while the other DCC values go to 0, and the telemetry
                    // is reset.
                    CarSystem.Garage.Cars[carAddress].ACC.Range = 255;
                    CarSystem.Garage.Cars[carAddress].Telemetry.Reset();

                    //Force disconnect
                    CarSystem.Master.DisconnectDecoder(carAddress);

                    // Refreshes the tile so it shows the reset values.
                    updateDashboard = true;
                    break;

                // DeviceHeartbeat (Upload)
                case 0x03:
                    // DCC_M uses the status packet's bit layout, with speed and direction in byte
                    // 0 and the function word low byte first in bytes 1 to 4; no tile or dashboard
                    // update follows.
                    CarSystem.Garage.Cars[carAddress].DCC_M.Speed = packet.Data[0] & 0x1F;
                    CarSystem.Garage.Cars[carAddress].DCC_M.Dir = (packet.Data[0] >> 5) & 0x01;
                    CarSystem.Garage.Cars[carAddress].DCC_M.Functions = ((uint)packet.Data[1]) |
                                                                     (((uint)packet.Data[2]) << 8) |
                                                                     (((uint)packet.Data[3]) << 16) |
                                                                     (((uint)packet.Data[4]) << 24);
                    break;
            }

            // updateTile is non-null only when commands 0x00, 0x01 or 0x02 actually changed the
            // online flag.
            if (updateTile != null)
            {
                //update statuslabel
                if ((bool)updateTile) //Mark as connected (if it isn't already...)
                {
                    // Inside this lock on CarSystem.Master.Decoder the check and the connect form
                    // one step for any thread that locks the same object; a decoder is connected
                    // and initialized, with supervision off, only when none exists yet.
                    lock (CarSystem.Master.Decoder)
                    {
                        if (!CarSystem.Master.Decoder.ContainsKey(carAddress))
                        {
                            CarSystem.Master.SetSupervisor(false);

                            CarSystem.Master.ConnectDecoder(carAddress);
                            CarSystem.Master.Decoder[carAddress].Initialize();

                            CarSystem.Master.SetSupervisor(true);
                        }
                    }

                    //set state
                    switch (CarSystem.Master.Decoder[carAddress].Status.OpState)
                    {
                        // Error maps to Invalid, Application to Ready and UpdatePending to Update;
                        // any other state leaves the tile mode as it is.
                        case IxveTor.Communication.OpState.Error:
                            Dispatcher.BeginInvoke(new Action(() => { tile.Mode = CarTileMode.Invalid; }),
                                                   System.Windows.Threading.DispatcherPriority.Normal);
                            break;

                        case IxveTor.Communication.OpState.Application:
                            Dispatcher.BeginInvoke(new Action(() => { tile.Mode = CarTileMode.Ready; }),
                                                   System.Windows.Threading.DispatcherPriority.Normal);
                            break;

                        case IxveTor.Communication.OpState.UpdatePending:
                            Dispatcher.BeginInvoke(new Action(() => { tile.Mode = CarTileMode.Update; }),
                                                   System.Windows.Threading.DispatcherPriority.Normal);
                            break;
                    }
                }
                else //Mark as disconnected (if it isn't already...)
                {
                    // Disconnects under the same lock only if a connection exists, then marks the
                    // tile Invalid, which the reordering treats as offline.
                    lock (CarSystem.Master.Decoder)
                    {
                        if (CarSystem.Master.Decoder.ContainsKey(carAddress))
                        {
                            CarSystem.Master.DisconnectDecoder(carAddress);
                        }
                    }

                    Dispatcher.BeginInvoke(new Action(() => { tile.Mode = CarTileMode.Invalid; }),
                                           System.Windows.Threading.DispatcherPriority.Normal);
                }
            }

            //Update tile
            if (updateDashboard != null && ((bool)updateDashboard))
                Dispatcher.BeginInvoke(new Action(() => { tile.Refresh(); }), System.Windows.Threading.DispatcherPriority.Normal);

            // Reorder tiles (bring online cars to the front and offline cars back)
            if (updateOrder)
            {
                // Runs on the UI thread after the mode changes queued above at the same priority,
                // so the split sees the new modes. Tiles in Invalid mode count as offline and all
                // others as online; both groups are removed, sorted by Address and added back with
                // the online group first. Example: 7 online, 3 offline and 5 online become 5, 7,
                // 3.
                Dispatcher.BeginInvoke(new Action(() => {
                    List<CarTile> offlineCars = new List<CarTile>();
                    List<CarTile> onlineCars = new List<CarTile>();

                    // Split online and offline cars
                    foreach (object child in carStackPanel.Children)
                    {
                        // Children that are not a CarTile stay in the panel and end up before the
                        // re-added tiles.
                        CarTile t = child as CarTile;

                        if (t != null)
                        {
                            if (t.Mode == CarTileMode.Invalid)
                                offlineCars.Add(t);
                            else
                                onlineCars.Add(t);
                        }
                    }

                    //Remove cars from StackPanel
                    foreach (var car in offlineCars)
                        carStackPanel.Children.Remove(car);
                    foreach (var car in onlineCars)
                        carStackPanel.Children.Remove(car);

                    // Sort by address
                    offlineCars = offlineCars.OrderBy(x => x.Address).ToList();
                    onlineCars = onlineCars.OrderBy(x => x.Address).ToList();

                    //Re-add cars to StackPanel
                    foreach (var car in onlineCars)
                        carStackPanel.Children.Add(car);
                    foreach (var car in offlineCars)
                        carStackPanel.Children.Add(car);
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        #endregion
        /// <summary>
        /// Entry point for incoming packets: it drops source addresses 0x001 and 0x002, cars not in
        /// the garage and cars without a tile, then passes the packet and tile to
        /// DecoderRF_EventHandler. It uses the same 12-bit mask as that handler, so both agree on
        /// the car address.
        /// </summary>
        public void EventPacketHandler(DataPacket packet)
        {
            int srcAddress = packet.SrcAddress & 0x0FFF;
            int carAddress;

            switch (srcAddress)
            {
                case 0x001: return;
                case 0x002: return;
            }

            carAddress = packet.SrcAddress & 0x0FFF;

            if (!CarSystem.Garage.Contains(carAddress))
                return;

            // GetTile waits for the UI thread, so this works from the thread that delivers
            // packets; when no tile is found, the packet is ignored even though the car exists.
            CarTile tile = GetTile(carAddress);

            if (tile == null)
                return;

            DecoderRF_EventHandler(packet, tile);           
        }
    }
}
