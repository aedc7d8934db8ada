/*
 * Reads the carrier name, the network type and per-cell signal strength from the Android
 * TelephonyManager. The constructor scans the cell list once to set whether any cell is
 * registered, so HasCellService is not updated later. Each call to GetSignalStrength rescans and
 * returns one entry per registered cell, copying its ASU level and dBm.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Telephony;

namespace Com.TalmeRex.Launcher.Windows10.Services
{
    /// <summary>
    /// Carries the ASU level and dBm value copied from a platform cell signal object.
    /// </summary>
    class CellStrength
    {
        public int AsuLevel { get; set; }

        public int Dbm { get; set; }
    }

    public class TelephoneService
    {
        private readonly Context context;

        private readonly TelephonyManager telephonyManager;

        public bool HasCellService { get; private set; }

        public string CarrierName => this.telephonyManager.NetworkOperatorName;

        /// <summary>
        /// Gives the enum member name of the current network type, not a display label.
        /// </summary>
        public string DataNetworkType => this.telephonyManager.NetworkType.ToString();

        public TelephoneService(Context ctx)
        {
            this.context = ctx;

            this.telephonyManager = (TelephonyManager)this.context.GetSystemService(Context.TelephonyService);
            // The strengths are discarded here; only the registration flag is kept.
            this.GetSignalStrength(out var hasRegisteredSim);
            this.HasCellService = hasRegisteredSim;
        }

        internal List<CellStrength> GetSignalStrength(out bool hasRegiseredSim)
        {
            hasRegiseredSim = false;
            // AllCellInfo can be null, in which case the result is an empty list and the flag
            // stays false.
            var allCellInfo = this.telephonyManager.AllCellInfo;
            var strengths = new List<CellStrength>();
            if (allCellInfo != null)
            {
                foreach (var cellInfo in allCellInfo)
                {
                    // Neighbouring cells that the device is not registered on are skipped and do
                    // not set the flag.
                    if (!cellInfo.IsRegistered)
                    {
                        continue;
                    }

                    hasRegiseredSim = true;
                    CellStrength strength = null;
                    if (cellInfo is CellInfoWcdma wcdma)
                    {
                        var signal = wcdma.CellSignalStrength;
                        strength = new CellStrength { AsuLevel = signal.AsuLevel, Dbm = signal.Dbm };
                    }
                    else if (cellInfo is CellInfoGsm gsm)
                    {
                        var signal = gsm.CellSignalStrength;
                        strength = new CellStrength { AsuLevel = signal.AsuLevel, Dbm = signal.Dbm };
                    }
                    else if (cellInfo is CellInfoLte lte)
                    {
                        var signal = lte.CellSignalStrength;
                        strength = new CellStrength { AsuLevel = signal.AsuLevel, Dbm = signal.Dbm };
                    }
                    else if (cellInfo is CellInfoCdma cdma)
                    {
                        var signal = cdma.CellSignalStrength;
                        strength = new CellStrength { AsuLevel = signal.AsuLevel, Dbm = signal.Dbm };
                    }

                    // A registered cell of a type other than the four checked adds a null entry,
                    // so the list keeps one item per registered cell.
                    strengths.Add(strength);
                }
            }
            return strengths;
        }
    }
}
