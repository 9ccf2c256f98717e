/*
 * Maps one row of a shifts table for LINQ to SQL and links it to its orders through the
 * fk_Orders_shift_id association. Each column setter raises PropertyChanging before storing and
 * PropertyChanged after, and only when the value really differs, so a DataContext can track edits
 * through these events. The Orders collection calls back into attach_Orders and detach_Orders,
 * which set or clear each order's Shifts reference so both sides of the link stay in step.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.CodeDom.Compiler;
using System.ComponentModel;


namespace Brarovo.Front.Api.MelveLio.Sql
{
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Shifts : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty property name serves every changing notification, so
		/// listeners learn that something will change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private System.DateTime _Opened;

		private System.Nullable<System.DateTime> _Closed;

		private int _ShiftNum;

		private System.Nullable<decimal> _CashSum;
		
		private System.Nullable<decimal> _TotalIncomeSum;

		private EntitySet<Orders> _Orders;

		public Shifts()
		{
			// The EntitySet calls attach_Orders when an order is added and detach_Orders when one
			// is removed.
			this._Orders = new EntitySet<Orders>(new Action<Orders>(this.attach_Orders), new Action<Orders>(this.detach_Orders));
		}
		
		/// <summary>
		/// The database assigns this identity value, and AutoSync.OnInsert reads it back into _Id
		/// after an insert; until then it keeps the int default of 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// Assigning the value already held raises no events, so no change is recorded.
				if ((this._Id != value))
				{
					// Changing must fire before the store so a listener can still see the old
					// value.
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Opened", DbType="DateTime NOT NULL")]
		public System.DateTime Opened
		{
			get
			{
				return this._Opened;
			}
			set
			{
				if ((this._Opened != value))
				{
					this.SendPropertyChanging();
					this._Opened = value;
					this.SendPropertyChanged("Opened");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Closed", DbType="DateTime")]
		public System.Nullable<System.DateTime> Closed
		{
			get
			{
				return this._Closed;
			}
			set
			{
				// Lifted nullable comparison: null against null counts as equal, so clearing an
				// already open shift raises nothing.
				if ((this._Closed != value))
				{
					this.SendPropertyChanging();
					this._Closed = value;
					this.SendPropertyChanged("Closed");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ShiftNum", DbType="Int NOT NULL")]
		public int ShiftNum
		{
			get
			{
				return this._ShiftNum;
			}
			set
			{
				if ((this._ShiftNum != value))
				{
					this.SendPropertyChanging();
					this._ShiftNum = value;
					this.SendPropertyChanged("ShiftNum");
				}
			}
		}
		
		/// <summary>
		/// Decimal(29,4) keeps four digits after the point.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CashSum", DbType="Decimal(29,4)")]
		public System.Nullable<decimal> CashSum
		{
			get
			{
				return this._CashSum;
			}
			set
			{
				if ((this._CashSum != value))
				{
					this.SendPropertyChanging();
					this._CashSum = value;
					this.SendPropertyChanged("CashSum");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalIncomeSum", DbType="Decimal(29,4)")]
		public System.Nullable<decimal> TotalIncomeSum
		{
			get
			{
				return this._TotalIncomeSum;
			}
			set
			{
				if ((this._TotalIncomeSum != value))
				{
					this.SendPropertyChanging();
					this._TotalIncomeSum = value;
					this.SendPropertyChanged("TotalIncomeSum");
				}
			}
		}
		
		/// <summary>
		/// Holds the orders whose Shift_id equals this Id; NO ACTION means deleting a shift does
		/// not cascade to its orders.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="fk_Orders_shift_id", Storage="_Orders", ThisKey="Id", OtherKey="Shift_id", DeleteRule="NO ACTION")]
		public EntitySet<Orders> Orders
		{
			get
			{
				return this._Orders;
			}
			set
			{
				// Assign refills the existing set from value, so adds and removals pass through
				// the attach and detach callbacks.
				this._Orders.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_Orders(Orders entity)
		{
			// The shift itself is reported as changing before the order's back-reference is set.
			this.SendPropertyChanging();
			entity.Shifts = this;
		}
		
		private void detach_Orders(Orders entity)
		{
			this.SendPropertyChanging();
			entity.Shifts = null;
		}
	}
}
