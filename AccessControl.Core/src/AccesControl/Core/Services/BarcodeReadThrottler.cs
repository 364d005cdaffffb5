/*
 * Passes a barcode scan on to its sender's registered callback only when it clears a throttle
 * window. Each accepted scan calls Reset(true), which starts a throttle period and a 100 ms timer.
 * Each tick adds 100 ms to an elapsed counter, and the period ends once the counter reaches 1000
 * ms. During the period, a repeat of the last barcode is refused, and a different barcode is
 * refused until at least 100 ms have been counted. Callers must register with Initialize before
 * scanning.
 */
using AccesControl.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AccesControl.Core.Services
{
    public class BarcodeReadThrottler : IBarcodeReadThrottler, IDisposable
    {
        private const int MIN_DELAY_IN_MILLISECONDS = 100;
        private const int INTERVAL_IN_MILLISECONDS = 100;
        private const int DELAY_IN_MILLISECONDS = 1000;

        private bool _isThrottling;
        private System.Timers.Timer _scanDelayTimer;
        private int _elapsedInMilliseconds;
        private Dictionary<object, Action<string>> _onThrottledActions = new Dictionary<object, Action<string>>();
        private string _lastBarcode = string.Empty;
        public BarcodeReadThrottler()
        {
            _scanDelayTimer = new System.Timers.Timer(INTERVAL_IN_MILLISECONDS);
            _scanDelayTimer.Elapsed += ScanDelayTimer_Elapsed;
        }

        /// <summary>
        /// Callbacks are keyed by the sender object; registering the same sender again replaces its
        /// earlier callback rather than adding a second one.
        /// </summary>
        public void Initialize(object sender, Action<string> onThrottled)
        {
            if (_onThrottledActions.ContainsKey(sender))
            {
                _onThrottledActions[sender] = onThrottled;
            }
            else
            {
                _onThrottledActions.Add(sender, onThrottled);
            }
        }

        /// <summary>
        /// Runs the check and the callback under the static semaphore, so scans through all
        /// throttler instances are handled one at a time. Returns true only when the callback ran.
        /// The sender must already be registered, or the dictionary lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public bool BarcodeScanned(object sender, string barcode)
        {
            _semaphoreSlim.Wait();
            try
            {
                var canScanBarcode = CanScan(barcode);

                // Stored even for refused scans, so the next scan is compared with the most recent
                // barcode, accepted or not.
                _lastBarcode = barcode;

                if (canScanBarcode)
                {
                    _onThrottledActions[sender].Invoke(barcode);
                    Reset(true);
                    return true;
                }

                return false;

            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Example: A is accepted at t=0. A again at t=500 is refused. B straight after A (counter
        /// 0) is refused, while B after two ticks (counter 200) passes.
        /// </summary>
        private bool CanScan(string barcode)
        {
            if (_isThrottling)
            {
                if (_lastBarcode == barcode)
                {
                    return false;
                }
                if (_elapsedInMilliseconds < MIN_DELAY_IN_MILLISECONDS)
                {
                    return false;
                }
            }

            return true;
        }

        private void Reset(bool startAgain)
        {
            _scanDelayTimer.Stop();

            _isThrottling = false;
            _elapsedInMilliseconds = 0;

            if (startAgain)
            {
                _isThrottling = true;
                _scanDelayTimer.Start();
            }
        }

        private void ScanDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _scanDelayTimer.Stop();

            try
            {
                _elapsedInMilliseconds += INTERVAL_IN_MILLISECONDS;

                if (_elapsedInMilliseconds >= DELAY_IN_MILLISECONDS)
                {
                    Reset(false);
                }
            }
            finally
            {
                _scanDelayTimer.Start();
            }

        }

        public void Dispose()
        {
            _scanDelayTimer.Dispose();
        }

        private static SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
    }
}
