/*
 * Supplies the device location as "latitude, longitude" text when the geolocation setting is on,
 * trying the Windows location sensor first and an IP-based web lookup second. The Location getter
 * waits at most 30 seconds for UpdateLocationAsync, which writes the shared _location field. Each
 * source caches its answer with a timestamp, one hour for the sensor and one day for the IP
 * lookup, so repeated reads inside those windows reuse the cached text. If the wait times out, the
 * getter returns whatever _location held before, and the update may still finish later.
 */
using TalleRex.Desktop.Agent.Common.WebClient;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using Newtonsoft.Json.Linq;
using System;
using System.Device.Location;
using System.Threading.Tasks;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class GeolocationService : Singleton<GeolocationService>
    {
        /// <summary>
        /// Last value written by UpdateLocationAsync; it is kept across calls and returned even
        /// while a newer update is still running.
        /// </summary>
        private string _location;
        private string _locationByIp;
        /// <summary>
        /// Set before the request is made, so a failed lookup still blocks new requests for a whole
        /// day while the previous _locationByIp, possibly null, is returned.
        /// </summary>
        private DateTime? _locationByIpDate;
        private string _locationByWatcher;
        /// <summary>
        /// Set before the watcher starts, so a sensor attempt that times out stores null and that
        /// null is served for the next hour.
        /// </summary>
        private DateTime? _locationByWatcherDate;
        private readonly TimeSpan _locationByIpPeriod = TimeSpan.FromDays( 1 );
        private readonly TimeSpan _locationByWatcherPeriod = TimeSpan.FromHours( 1 );

        private GeolocationService()
        {
        }

        public string Location
        {
            get
            {
                try
                {
                    if ( !DeviceSettingsHelper.Get<bool>( Singleton<DeviceSettings>.Inst, DeviceSettingKeys.GeolocationEnabled ) )
                        return null;

                    // The delay caps the wait at 30 seconds; UpdateLocationAsync catches its own
                    // exceptions, so none surface through Wait.
                    Task.WhenAny( UpdateLocationAsync(), Task.Delay( TimeSpan.FromSeconds( 30 ) ) ).Wait();

                    return _location;
                }
                catch ( Exception e )
                {
                    Log.Error( e, nameof( Location ) );
                    return null;
                }
            }
        }

        private async Task UpdateLocationAsync()
        {
            Log.Info( "UpdateLocationAsync executed..." );
            try
            {
                // On the first call the sensor gets 20 seconds before the IP lookup is tried; the
                // sensor task keeps running and fills its own cache if it answers later.
                if ( _location == null )
                {
                    var locationByWatcherTask = GetLocationByWatcherAsync();

                    var completedTask = Task.WhenAny( locationByWatcherTask, Task.Delay( TimeSpan.FromSeconds( 20 ) ) ).Result;

                    if ( completedTask == locationByWatcherTask )
                    {
                        _location = locationByWatcherTask.Result;
                    }

                    if ( _location == null )
                    {
                        _location = await GetLocationByIpAsync();
                    }
                }
                else
                {
                    // Later calls await the sensor with no 20-second limit; within an hour of the
                    // previous sensor attempt the answer comes from its cache at once.
                    _location = await GetLocationByWatcherAsync();
                    if( string.IsNullOrEmpty( _location ) )
                    {
                        _location = await GetLocationByIpAsync();
                    }
                }
            }
            catch ( Exception e )
            {
                Log.Error( e, nameof( UpdateLocationAsync ) );
            }
        }

        private Task<string> GetLocationByWatcherAsync()
        {
            Log.Info( "GetLocationByWatcherAsync executed..." );
            return Task.Run( () =>
            {
                try
                {
                    // Example: a sensor attempt at 10:00 makes every call until 11:00 return the
                    // stored value, even when that value is null.
                    if ( _locationByWatcherDate != null && ( _locationByWatcherDate + _locationByWatcherPeriod ) > DateTime.Now )
                        return _locationByWatcher;

                    _locationByWatcherDate = DateTime.Now;

                    var tcs = new TaskCompletionSource<string>();
                    using ( var watcher = new GeoCoordinateWatcher() )
                    {
                        watcher.PositionChanged += ( s, e ) =>
                        {
                            Log.Info( "GeoCoordinateWatcher PositionChanged..." );
                            if ( !e.Position.Location.IsUnknown )
                            {
                                tcs.TrySetResult( e.Position.Location.ToString() );
                            }
                        };

                        // Passing true suppresses the permission prompt; the handler completes tcs
                        // with the first position that is not unknown.
                        watcher.Start( true );

                        // Waits up to five minutes for a position; the watcher is disposed when
                        // the using block ends, whichever outcome occurs.
                        if ( Task.WhenAny( tcs.Task, Task.Delay( TimeSpan.FromMinutes( 5 ) ) ).Result == tcs.Task )
                        {
                            return _locationByWatcher = tcs.Task.Result;
                        }

                        // Cancels the source so that a PositionChanged event raised before
                        // disposal no longer changes it; TrySetResult in the handler then has no
                        // effect.
                        tcs.SetCanceled();

                        return _locationByWatcher = null;
                    }
                }
                catch ( Exception e )
                {
                    Log.Error( e, "GetLocationFromServiceAsync" );
                    return null;
                }
            } );
        }

        private Task<string> GetLocationByIpAsync()
        {
            Log.Info( "GetLocationByIpAsync executed..." );
            return Task.Run( () =>
            {
                try
                {
                    if ( _locationByIpDate != null && ( _locationByIpDate + _locationByIpPeriod ) > DateTime.Now )
                        return _locationByIp;

                    _locationByIpDate = DateTime.Now;
                    using ( var client = new JsonWebClient() )
                    {
                        var result = client.DownloadString( "http://ip-api.com/json" );
                        var json = JToken.Parse( result );
                        // The lat and lon fields of the JSON reply are formatted as "lat, lon",
                        // the same shape as the sensor result.
                        return _locationByIp = $"{json["lat"]}, {json["lon"]}";
                    }
                }
                catch ( Exception e )
                {
                    Log.Error( e, "GetLocationByIp" );
                    return null;
                }
            } );
        }
    }
}
