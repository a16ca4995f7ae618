using System;
using System.Windows.Forms;

namespace pocketerp
{
	public partial class Invoice
	{
		int ShouldUpdateQuantities;

		public void IncaInit()
		{
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
		}

		private void CustomerChanged(object sender, EventArgs e)
		{
		}

		private void CustomerData_TextChanged(object sender, EventArgs e)
		{
		}

		private void Finish_Click(object sender, EventArgs e)
		{
		}

		private void ItemCodeChanged(object sender, EventArgs e)
		{
		}

		private void button2_Click(object sender, EventArgs e)
		{
		}

		private void button3_Click(object sender, EventArgs e)
		{
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
		}

		private void plus_Click(object sender, EventArgs e)
		{
		}

		private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		private void AddQuantity(bool minus)
		{
		}

		private void UpdateListView()
		{
		}

		private void UpdateTotals()
		{
		}

		private void UpdateButtons()
		{
		}

		private object[] ParseCode(string code)
		{
			return null;
		}
	}
}
