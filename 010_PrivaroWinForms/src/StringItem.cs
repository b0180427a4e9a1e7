/*
 * Pairs a display name with a string value for combo boxes and DataGridView combo cells. The
 * helpers find the first item whose value equals a given string and then select it, set it as the
 * cell value, or only report whether it exists.
 */
using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class StringItem
        {
        private string _name;
        private string _data;

        public string Name
            {
            get
                {
                return _name;
                }
            set
                {
                _name = value;
                }
            }

        public string ItemData
            {
            get
                {
                return _data;
                }
            set
                {
                _data = value;
                }
            }
        

        public StringItem()
            {
            // Both fields start as empty strings rather than null.
            _name = "";
            _data = "";
            }

        public StringItem(String name, String data)
            {
            _name = name;
            _data = data;
            }


        public override string ToString()
            {
            return _name;
            }

        public static Boolean SelectComboByItemData(ComboBox comboBox, string itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                // String equality here is ordinal and case-sensitive, so "A" does not match "a",
                // and the first match ends the scan.
                if (((StringItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    comboBox.SelectedIndex = cpt;
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        public static Boolean SelectComboByItemData(DataGridViewComboBoxCell comboBox, string itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                if (((StringItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    // The cell's Value becomes the StringItem object, so the column's item type
                    // must accept it.
                    comboBox.Value = comboBox.Items[cpt];
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        /// <summary>
        /// Uses the same match as above without changing the cell, and returns false for an empty
        /// list.
        /// </summary>
        public static Boolean ContaintItemData(DataGridViewComboBoxCell comboBox, string itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                if (((StringItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }
        }
    }
