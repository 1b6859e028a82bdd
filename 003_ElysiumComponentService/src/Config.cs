/*
 * Supplies the timing values the service uses while waiting for worker nodes to start, stop and be
 * killed. The start and stop timeouts are read from environment variables on first access and
 * cached in nullable fields, falling back to 60. The kill timeout and the two polling intervals
 * are fixed values.
 */
using System;

namespace Elysium.Component.Service
{
    internal class Config
    {
        private int? _timeoutForStarting;
        private int? _timeoutForStopping;

        private readonly int defaultTimeoutForStarting = 60;
        private readonly int defaultTimeoutForStopping = 60;

        internal Config()
        {
        }

        internal int TimeoutForStarting
        {
            get
            {
                // The first read fixes the value for the life of this instance, so later changes
                // to the environment variable are not seen.
                if (!_timeoutForStarting.HasValue)
                {
                    int parsedValue;
                    // TryParse fails on a null result from an unset variable and on text such as
                    // "abc", so both take the default; "0" or "-5" parse and are kept as is.
                    if (int.TryParse(Environment.GetEnvironmentVariable("ELY_SN_SERVICE_START_PROCESS_TIMEOUT"), out parsedValue))
                    {
                        _timeoutForStarting = parsedValue;
                    }
                    else
                    {
                        _timeoutForStarting = defaultTimeoutForStarting;
                    }
                }

                return _timeoutForStarting.Value;
            }
        }

        internal int TimeoutForStopping
        {
            get
            {
                if (!_timeoutForStopping.HasValue)
                {
                    int parsedValue;
                    if (int.TryParse(Environment.GetEnvironmentVariable("ELY_SN_SERVICE_STOP_WAITING_TIMEOUT"), out parsedValue))
                    {
                        _timeoutForStopping = parsedValue;
                    }
                    else
                    {
                        _timeoutForStopping = defaultTimeoutForStopping;
                    }
                }

                return _timeoutForStopping.Value;
            }
        }

        internal int TimeoutForKilling
        {
            get
            {
                return 60;
            }
        }

        internal int DurationForKilling
        {
            get
            {
                return 30;
            }
        }

        internal int DurationForChecking
        {
            get
            {
                return 5;
            }
        }
    }
}
