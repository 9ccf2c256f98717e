namespace Brarovo.Front.Api.MelveLio.Sql
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class Orders : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private System.Guid _OrderId;

		private System.Nullable<bool> _IsRefund;

		private System.Nullable<int> _OrderNumber;

		private System.Data.Linq.Binary _OrderData;

		private System.Data.Linq.Binary _OrderCheque;

		private System.Data.Linq.Binary _OrderTextCheque;

		private string _SerialNo;

		private string _RelatedInvoiceNum;

		private System.Nullable<int> _Shift_id;

		private EntityRef<Shifts> _Shifts;

		private EntitySet<Prepayments> _Prepayments;

		public Orders()
		{
			this._Shifts = default(EntityRef<Shifts>);
			this._Prepayments = new EntitySet<Prepayments>(new Action<Prepayments>(this.attach_Prepayments), new Action<Prepayments>(this.detach_Prepayments));
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderId", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid OrderId
		{
			get
			{
				return this._OrderId;
			}
			set
			{
                if ((this._OrderId != value))
                {
                    this.SendPropertyChanging();
                    this._OrderId = value;
                    this.SendPropertyChanged("OrderId");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsRefund", DbType="Bit")]
		public System.Nullable<bool> IsRefund
		{
			get
			{
				return this._IsRefund;
			}
			set
			{
                if ((this._IsRefund != value))
                {
                    this.SendPropertyChanging();
                    this._IsRefund = value;
                    this.SendPropertyChanged("IsRefund");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderNumber", DbType="Int")]
		public System.Nullable<int> OrderNumber
		{
			get
			{
				return this._OrderNumber;
			}
			set
			{
                if ((this._OrderNumber != value))
                {
                    this.SendPropertyChanging();
                    this._OrderNumber = value;
                    this.SendPropertyChanged("OrderNumber");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderData", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary OrderData
		{
			get
			{
				return this._OrderData;
			}
			set
			{
                if ((this._OrderData != value))
                {
                    this.SendPropertyChanging();
                    this._OrderData = value;
                    this.SendPropertyChanged("OrderData");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderCheque", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary OrderCheque
		{
			get
			{
				return this._OrderCheque;
			}
			set
			{
                if ((this._OrderCheque != value))
                {
                    this.SendPropertyChanging();
                    this._OrderCheque = value;
                    this.SendPropertyChanged("OrderCheque");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderTextCheque", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary OrderTextCheque
		{
			get
			{
				return this._OrderTextCheque;
			}
			set
			{
                if ((this._OrderTextCheque != value))
                {
                    this.SendPropertyChanging();
                    this._OrderTextCheque = value;
                    this.SendPropertyChanged("OrderTextCheque");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SerialNo", DbType="NVarChar(50)")]
		public string SerialNo
		{
			get
			{
				return this._SerialNo;
			}
			set
			{
                if ((this._SerialNo != value))
                {
                    this.SendPropertyChanging();
                    this._SerialNo = value;
                    this.SendPropertyChanged("SerialNo");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RelatedInvoiceNum", DbType="NVarChar(50)")]
		public string RelatedInvoiceNum
		{
			get
			{
				return this._RelatedInvoiceNum;
			}
			set
			{
                if ((this._RelatedInvoiceNum != value))
                {
                    this.SendPropertyChanging();
                    this._RelatedInvoiceNum = value;
                    this.SendPropertyChanged("RelatedInvoiceNum");
                }
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Shift_id", Name="shift_id", DbType="Int")]
		public System.Nullable<int> Shift_id
		{
			get
			{
				return this._Shift_id;
			}
			set
			{
                if ((this._Shift_id != value))
                {
                    this.SendPropertyChanging();
                    this._Shift_id = value;
                    this.SendPropertyChanged("Shift_id");
                }
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="fk_Orders_shift_id", Storage="_Shifts", ThisKey="Shift_id", OtherKey="Id", IsForeignKey=true)]
		public Shifts Shifts
		{
			get
			{
				return this._Shifts.Entity;
			}
			set
			{
				Shifts previousValue = this._Shifts.Entity;
				if (((previousValue != value) 
							|| (this._Shifts.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Shifts.Entity = null;
						previousValue.Orders.Remove(this);
					}
					this._Shifts.Entity = value;
					if ((value != null))
					{
						value.Orders.Add(this);
						this._Shift_id = value.Id;
					}
					else
					{
						this._Shift_id = default(Nullable<int>);
					}
					this.SendPropertyChanged("Shifts");
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="fk_Prepayments_order_id", Storage="_Prepayments", ThisKey="Id", OtherKey="Order_id", DeleteRule="NO ACTION")]
		public EntitySet<Prepayments> Prepayments
		{
			get
			{
				return this._Prepayments;
			}
			set
			{
				this._Prepayments.Assign(value);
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
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        private void attach_Prepayments(Prepayments entity)
		{
			this.SendPropertyChanging();
			entity.Orders = this;
		}
		
		private void detach_Prepayments(Prepayments entity)
		{
			this.SendPropertyChanging();
			entity.Orders = null;
		}
	}
}
