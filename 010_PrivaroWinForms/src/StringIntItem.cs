/*
 * Pairs a display name with a nested IntItem, so each combo entry carries both an integer and a
 * second name. The two helpers select the first entry whose nested IntItem matches either by
 * integer or by name.
 */
using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class StringIntItem
        {
        private string _name;
        private IntItem _data;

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

        public IntItem ItemData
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
        

        /// <summary>
        /// Creates an empty IntItem so that ItemData is never null after default construction,
        /// which the lookups below rely on when they read ItemData.ItemData or ItemData.Name.
        /// </summary>
        public StringIntItem()
            {
            _name = "";
            _data = new IntItem();
            _data.ItemData = 0;
            _data.Name = "";
            }

        public StringIntItem(String name, IntItem data)
            {
            _name = name;
            _data = data;
            }


        public override string ToString()
            {
            return _name;
            }

        public static Boolean SelectComboByIntItemData(ComboBox comboBox, int itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                // The match is on the nested IntItem's integer, not on this item's own name.
                if (((StringIntItem)comboBox.Items[cpt]).ItemData.ItemData == itemData)
                    {
                    comboBox.SelectedIndex = cpt;
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }

        public static Boolean SelectComboByItemData(ComboBox comboBox, string itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                // The match is on the nested IntItem's Name, not on this item's Name, and string
                // equality here is exact and case-sensitive.
                if (((StringIntItem)comboBox.Items[cpt]).ItemData.Name == itemData)
                    {
                    comboBox.SelectedIndex = cpt;
                    itemDataTrouved = true;
                    break;
                    }
                }
            return itemDataTrouved;
            }
        }
    }
