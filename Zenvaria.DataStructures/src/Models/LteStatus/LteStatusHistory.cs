/*
 * One history point: a progress value and an RSRP string with its time, plus a bar color and title
 * for display.
 */
using System;

namespace Zenvaria.DataStructures.Models.LteStatus
{
    public class LteStatusHistory
    {
        public int ProgressValue { get; set; }
        public string Rsrp { get; set; }
        public DateTime Timestamp { get; set; }

        //UI fields
        public string BarColor { get; set; }
        public string Title { get; set; }
    }
}
