/*
 * Pairs a display name with any object value for combo boxes, and its helper selects the first
 * entry whose stored value is a given ObjectItem instance.
 */
using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class ObjectItem
        {
        private string _name;
        private object _data;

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

        public object ItemData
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
        

        public ObjectItem()
            {
            _name = "";
            _data = null;            
            }

        public ObjectItem(String name, Object data)
            {
            _name = name;
            _data = data;
            }


        public override string ToString()
            {
            return _name;
            }

        public static Boolean SelectComboByItemData(ComboBox comboBox, ObjectItem itemData)
            {
            Boolean itemDataTrouved = false;
            for (Int32 cpt = 0; cpt < comboBox.Items.Count; cpt++)
                {
                // Both operands are typed object, so this tests reference identity: an item
                // matches only when its ItemData holds that very ObjectItem instance, and an equal
                // but separate instance does not match.
                if (((ObjectItem)comboBox.Items[cpt]).ItemData == (object)itemData)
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
