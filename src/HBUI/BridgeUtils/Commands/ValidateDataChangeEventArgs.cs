/*
 * Event data holding proposed new data as a string; the int constructor converts its value with
 * ToString, so handlers always read text.
 */
using System;

namespace HBUI.Commands
{
    public class ValidateDataChangeEventArgs : EventArgs
    {
        private string newData;

        public ValidateDataChangeEventArgs(string updatedData)
        {
            newData = updatedData;
        }

        public ValidateDataChangeEventArgs(int updatedData)
        {
            newData = updatedData.ToString();
        }

        public string NewData
        {
            get { return newData; }
        }
    }
}
