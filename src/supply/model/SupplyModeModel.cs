/*
 * Pairs a supply-mode number with its display text. SupplyModes builds a new two-entry list on
 * each call: 2 for by-piece and 1 for by-weight.
 */
using System.Collections.Generic;

namespace NordeTec.supply.model
{
    public class SupplyModeModel
    {
       

        private int _mode;
        private string _text;
        public int Mode { get => _mode; set => _mode = value; }
        public string Text { get => _text; set => _text = value; }

        public static List<SupplyModeModel> SupplyModes()
        {
            return new List<SupplyModeModel>() { new SupplyModeModel { Mode = 2, Text = "按件上架" }, new SupplyModeModel { Mode = 1, Text = "称重上架" } };
        }
    }
}
