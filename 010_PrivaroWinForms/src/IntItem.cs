/*
 * Pairs a display name with an integer value for combo box lists, where ToString supplies the
 * shown text and CompareTo sorts items by name. The static helpers scan a ComboBox or
 * DataGridViewComboBoxCell for the first item with a given integer and select it, or only report
 * whether it is present.
 */
using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class IntItem : IComparable
        {
        private string _name;
        private int _data;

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

        public int ItemData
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
        
        public IntItem()
            {
            _name = "";
            _data = 0;            
            }

        public IntItem(String name, Int32 data)
            {
            _name = name;
            _data = data;
            }


        public override string ToString()
            {
            return _name;
            }

       

        /// <summary>
        /// x must be an IntItem, or the cast fails, and the names are compared with
        /// string.CompareTo, which is culture-sensitive.
        /// </summary>
        public int CompareTo(object x)
            {
            return _name.CompareTo(((IntItem)x).Name);
            }

        /// <summary>
        /// Every item must be an IntItem. The lowest index wins when values repeat, and with no
        /// match, or an empty list, it returns false and leaves the selection unchanged.
        /// </summary>
        public static Boolean SelectComboByIntItemData(ComboBox comboBox, int itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                if (((IntItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    comboBox.SelectedIndex = cpt;
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        /// <summary>
        /// The cell's Value is set to the matching item object itself, not to its integer.
        /// </summary>
        public static Boolean SelectComboByIntItemData(DataGridViewComboBoxCell comboBox, int itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                if (((IntItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    comboBox.Value = comboBox.Items[cpt];
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        /// <summary>
        /// Runs the same scan as above but changes nothing in the cell.
        /// </summary>
        public static Boolean ContaintIntItemData(DataGridViewComboBoxCell comboBox, int itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                if (((IntItem)comboBox.Items[cpt]).ItemData == itemData)
                    {
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        }
    }
