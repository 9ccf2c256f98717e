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
    public class Prepayments : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _Id;

        private System.Guid _PrepaymentId;

        private System.Data.Linq.Binary _PrepayData;

        private System.Data.Linq.Binary _PrepayCheque;

        private System.Data.Linq.Binary _PrepayTextCheque;

        private string _SerialNo;

        private string _RelatedInvoiceNum;

        private System.Nullable<int> _Order_id;

        private EntityRef<Orders> _Orders;

        public Prepayments()
        {
            this._Orders = default(EntityRef<Orders>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PrepaymentId", DbType = "UniqueIdentifier NOT NULL")]
        public System.Guid PrepaymentId
        {
            get
            {
                return this._PrepaymentId;
            }
            set
            {
                if ((this._PrepaymentId != value))
                {
                    this.SendPropertyChanging();
                    this._PrepaymentId = value;
                    this.SendPropertyChanged("PrepaymentId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PrepayData", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public System.Data.Linq.Binary PrepayData
        {
            get
            {
                return this._PrepayData;
            }
            set
            {
                if ((this._PrepayData != value))
                {
                    this.SendPropertyChanging();
                    this._PrepayData = value;
                    this.SendPropertyChanged("PrepayData");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PrepayCheque", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public System.Data.Linq.Binary PrepayCheque
        {
            get
            {
                return this._PrepayCheque;
            }
            set
            {
                if ((this._PrepayCheque != value))
                {
                    this.SendPropertyChanging();
                    this._PrepayCheque = value;
                    this.SendPropertyChanged("PrepayCheque");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PrepayTextCheque", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public System.Data.Linq.Binary PrepayTextCheque
        {
            get
            {
                return this._PrepayTextCheque;
            }
            set
            {
                if ((this._PrepayTextCheque != value))
                {
                    this.SendPropertyChanging();
                    this._PrepayTextCheque = value;
                    this.SendPropertyChanged("PrepayTextCheque");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SerialNo", DbType = "NVarChar(50)")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_RelatedInvoiceNum", DbType = "NVarChar(50)")]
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Order_id", Name = "order_id", DbType = "Int")]
        public System.Nullable<int> Order_id
        {
            get
            {
                return this._Order_id;
            }
            set
            {
                if ((this._Order_id != value))
                {
                    this.SendPropertyChanging();
                    this._Order_id = value;
                    this.SendPropertyChanged("Order_id");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name = "fk_Prepayments_order_id", Storage = "_Orders", ThisKey = "Order_id", OtherKey = "Id", IsForeignKey = true)]
        public Orders Orders
        {
            get
            {
                return this._Orders.Entity;
            }
            set
            {
                Orders previousValue = this._Orders.Entity;
                if (((previousValue != value)
                            || (this._Orders.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Orders.Entity = null;
                        previousValue.Prepayments.Remove(this);
                    }
                    this._Orders.Entity = value;
                    if ((value != null))
                    {
                        value.Prepayments.Add(this);
                        this._Order_id = value.Id;
                    }
                    else
                    {
                        this._Order_id = default(Nullable<int>);
                    }
                    this.SendPropertyChanged("Orders");
                }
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
    }
}
