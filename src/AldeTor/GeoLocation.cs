/*
 * Keeps one process-wide current position, read and replaced under a lock as GeoLocation copies.
 * UpdateCurrentLocation clears the updated flag and starts a background loop that asks the device
 * geolocator for a fix up to five times. A guard flag lets only one such loop run at a time.
 * IsUpdated turns true only after a non-(0,0) fix is stored, so callers can poll it to tell a
 * fresh fix from a value set through SetDefaultLocation or left by an earlier update.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;



namespace AldeTor
{
    /// <summary>
    /// A latitude/longitude pair that can only be set through a constructor; the parameterless one
    /// gives (0, 0).
    /// </summary>
    public class GeoLocation
    {
        public double latitude { get; private set; }
        public double longitude { get; private set; }

        public GeoLocation()
        {
            this.latitude = 0;
            this.longitude = 0;
        }
        public GeoLocation(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }
    }


    public class GeoCurrentLocationSingleton
    {
        /// <summary>
        /// Marked volatile so the unlocked first null check in Instance sees a fully constructed
        /// object.
        /// </summary>
        private static volatile GeoCurrentLocationSingleton instance;
        private static object syncRoot = new Object();
        private volatile GeoLocation _current_location = new GeoLocation(0, 0);
        private readonly object _current_location_lock = new object();
        /// <summary>
        /// Guards the update loop: it is set under lock(this), so a second loop started while one
        /// is running returns at once.
        /// </summary>
        private bool _isThreadRunning = false;
        private volatile bool _isUpdated = false;

        /// <summary>
        /// A later successful update replaces this value, and so does a (0,0) reading.
        /// </summary>
        public void SetDefaultLocation(GeoLocation location)
        {
            lock (_current_location_lock)
            {
                _current_location = new GeoLocation(location.latitude, location.longitude);
            }
        }

        public GeoLocation CurrentLocation
        {
            get
            {
                lock (_current_location_lock)
                {
                    // Returns a fresh copy built under the lock.
                    return new GeoLocation(_current_location.latitude, _current_location.longitude);
                }
            }
        }

        public bool IsUpdated
        {
            get
            {
                return _isUpdated;
            }
        }

        public void UpdateCurrentLocation()
        {
            // The flag is cleared before the loop starts. If a loop is already running, the new
            // one exits at once, and IsUpdated stays false until the running loop stores a fix.
            _isUpdated = false;

            Task.Run(() =>
            {
                UpdateCurrentLocationThread();
            });

        }

        private async void UpdateCurrentLocationThread()
        {
            lock (this)
            {
                if (_isThreadRunning) return;
                _isThreadRunning = true;
            }

            IGeolocator locator;
            locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;
            // Up to five tries, each with a 30 second timeout, so a full failure takes roughly 150
            // seconds at most.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    var position = await locator.GetPositionAsync(new TimeSpan(0, 0, 30));
                    lock (_current_location_lock)
                    {
                        _current_location = new GeoLocation(position.Latitude, position.Longitude);
                    }

                    // A (0,0) result is stored first and then treated as a failed fix, so
                    // IsUpdated stays false and the loop tries again.
                    if (_current_location.latitude == 0 && _current_location.longitude == 0)
                    {
                        continue; //Try again!!
                    }

                    _isUpdated = true;

                }
                catch (System.Threading.Tasks.TaskCanceledException ex)
                {
                    continue; // try again
                }
                catch (Exception ex)
                {
                    continue; // try again 
                }
                // Reached only after a non-zero fix has been stored.
                break;
            }

            // If all five tries fail, IsUpdated stays false and the stored position is whatever
            // was written last.
            _isThreadRunning = false;

        }

        private GeoCurrentLocationSingleton()
        {
        }

        public static GeoCurrentLocationSingleton Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists yet.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new GeoCurrentLocationSingleton();
                    }
                }

                return instance;
            }
        }

    }




}
