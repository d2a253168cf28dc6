/*
 * Defines three list-row cells that each lay out one row of text labels in a single-row Grid. Each
 * cell declares string bindable properties, all defaulting to "", and owns one Label per property.
 * The labels are not bound to those properties. Instead, each time the cell's binding context
 * changes to a non-null value, the current property values are copied into the labels' Text.
 * Custom_InPalletList also colours its whole row red or black from a comparison of two of those
 * values.
 */
using System;
using Xamarin.Forms;

namespace MiroLor.CustomCS
{
    /// <summary>
    /// Row cell with five columns. The first two are wide and the last three narrow: one column per
    /// InBarcode, InProdname and InDefect_0..2 value.
    /// </summary>
    public class Custom_InDefectList : ViewCell
    {
        /// <summary>
        /// Registered under the name "InBarcode" with an empty-string default. A cell whose
        /// property is never set or bound shows an empty label rather than null.
        /// </summary>
        public static readonly BindableProperty InBarcodeProperty = BindableProperty.Create("InBarcode", typeof(string),
            typeof(Custom_InDefectList), "");

        public string InBarcode
        {
            get => (string)GetValue(InBarcodeProperty);
            set => SetValue(InBarcodeProperty, value);
        }

        public static readonly BindableProperty InProdnameProperty = BindableProperty.Create("InProdname", typeof(string),
            typeof(Custom_InDefectList), "");

        public string InProdname
        {
            get => (string)GetValue(InProdnameProperty);
            set => SetValue(InProdnameProperty, value);
        }

        public static readonly BindableProperty InDefect_0Property = BindableProperty.Create("InDefect_0", typeof(string),
            typeof(Custom_InDefectList), "");

        public string InDefect_0
        {
            get => (string)GetValue(InDefect_0Property);
            set => SetValue(InDefect_0Property, value);
        }

        public static readonly BindableProperty InDefect_1Property = BindableProperty.Create("InDefect_1", typeof(string),
            typeof(Custom_InDefectList), "");

        public string InDefect_1
        {
            get => (string)GetValue(InDefect_1Property);
            set => SetValue(InDefect_1Property, value);
        }

        public static readonly BindableProperty InDefect_2Property = BindableProperty.Create("InDefect_2", typeof(string),
            typeof(Custom_InDefectList), "");

        public string InDefect_2
        {
            get => (string)GetValue(InDefect_2Property);
            set => SetValue(InDefect_2Property, value);
        }

        /// <summary>
        /// Public so outside code can reach the labels directly. They are created once in the
        /// constructor and reused for every binding context the cell receives.
        /// </summary>
        public Label barcodeL;
        public Label prodnameL;
        public Label defect0L;
        public Label defect1L;
        public Label defect2L;

        public Custom_InDefectList()
        {
            // The zero margin lets the row fill the cell edge to edge. ColumnSpacing 1 leaves a
            // one-unit gap between neighbouring columns.
            var gridL = new Grid()
            {
                Margin = new Thickness(0d, 0d, 0d, 0d),
                ColumnSpacing = 1
            };
            // Every label here is centred both ways with CenterAndExpand, so short values sit in
            // the middle of their column.
            barcodeL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            prodnameL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            defect0L = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            defect1L = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            defect2L = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Children are placed by (column, row). Column and row definitions are independent of
            // the order children are added, so defining the columns afterwards still gives each
            // label its column.
            gridL.Children.Add(barcodeL, 0, 0);
            gridL.Children.Add(prodnameL, 1, 0);
            gridL.Children.Add(defect0L, 2, 0);
            gridL.Children.Add(defect1L, 3, 0);
            gridL.Children.Add(defect2L, 4, 0);
            // Star widths 3, 4, 1, 1, 1 add up to 10. Barcode takes 3/10 of the width left after
            // spacing, product name 4/10, and each defect column 1/10. Adding or removing a column
            // changes every share.
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(3d, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(4, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            // The grid becomes the cell's only visible content.
            View = gridL;
        }

        /// <summary>
        /// Copies the bindable property values into the labels at the moment the context changes. A
        /// property changed later, without a new binding context, is not shown until the next
        /// context change.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The base call runs first so the framework's own context-change handling is done
            // before the labels are filled.
            base.OnBindingContextChanged();

            // When the context becomes null, the labels keep whatever text they showed for the
            // previous context.
            if (BindingContext != null)
            {
                barcodeL.Text = InBarcode;
                prodnameL.Text = InProdname;
                defect0L.Text = InDefect_0;
                defect1L.Text = InDefect_1;
                defect2L.Text = InDefect_2;
            }
        }
    }

    /// <summary>
    /// Four-column row cell showing the InDate, InOrderNo, InAllQ and InState values with the same
    /// copy-on-context-change pattern.
    /// </summary>
    public class Custom_InList : ViewCell
    {
        public static readonly BindableProperty InDateProperty = BindableProperty.Create("InDate", typeof(string),
            typeof(Custom_InList), "");

        public string InDate
        {
            get => (string)GetValue(InDateProperty);
            set => SetValue(InDateProperty, value);
        }

        public static readonly BindableProperty InOrderNoProperty = BindableProperty.Create("InOrderNo", typeof(string),
            typeof(Custom_InList), "");

        public string InOrderNo
        {
            get => (string)GetValue(InOrderNoProperty);
            set => SetValue(InOrderNoProperty, value);
        }

        public static readonly BindableProperty InAllQProperty = BindableProperty.Create("InAllQ", typeof(string),
            typeof(Custom_InList), "");

        public string InAllQ
        {
            get => (string)GetValue(InAllQProperty);
            set => SetValue(InAllQProperty, value);
        }

        public static readonly BindableProperty InStateProperty = BindableProperty.Create("InState", typeof(string),
            typeof(Custom_InList), "");

        public string InState
        {
            get => (string)GetValue(InStateProperty);
            set => SetValue(InStateProperty, value);
        }

        public Label dateL;
        public Label orderL;
        public Label allqL;
        public Label stateL;

        public Custom_InList()
        {
            // Unlike the defect cell, this grid keeps the Grid's default margin and column
            // spacing.
            var gridL = new Grid();
            dateL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The order-number label is the only one here aligned to the start horizontally, with
            // its text at the top. Long order numbers therefore begin at the left edge of their
            // column instead of being centred.
            orderL = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Start
            };
            allqL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            stateL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Star widths 2, 4, 2, 2 add up to 10. Date, quantity and state each get 20% of the
            // width, and the order number 40%.
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(4, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            // Columns 0 to 3 of row 0, matching the four definitions above.
            gridL.Children.Add(dateL, 0, 0);
            gridL.Children.Add(orderL, 1, 0);
            gridL.Children.Add(allqL, 2, 0);
            gridL.Children.Add(stateL, 3, 0);
            View = gridL;
        }
        /// <summary>
        /// Same pattern as the defect cell: the base call first, then the labels are refreshed only
        /// for a non-null context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                dateL.Text = InDate;
                orderL.Text = InOrderNo;
                allqL.Text = InAllQ;
                stateL.Text = InState;
            }
        }
    }

    /// <summary>
    /// Five-column row cell for InPalletNo, InPalletQ, InCheckQ, InCarton and InRate. It marks the
    /// entire row in red when the check quantity is set and differs from the pallet quantity.
    /// </summary>
    public class Custom_InPalletList : ViewCell
    {
        public static readonly BindableProperty InPalletNoProperty = BindableProperty.Create("InPalletNo", typeof(string),
            typeof(Custom_InPalletList), "");

        public string InPalletNo
        {
            get => (string)GetValue(InPalletNoProperty);
            set => SetValue(InPalletNoProperty, value);
        }

        public static readonly BindableProperty InPalletQProperty = BindableProperty.Create("InPalletQ", typeof(string),
            typeof(Custom_InPalletList), "");

        public string InPalletQ
        {
            get => (string)GetValue(InPalletQProperty);
            set => SetValue(InPalletQProperty, value);
        }

        public static readonly BindableProperty InCheckQProperty = BindableProperty.Create("InCheckQ", typeof(string),
            typeof(Custom_InPalletList), "");

        public string InCheckQ
        {
            get => (string)GetValue(InCheckQProperty);
            set => SetValue(InCheckQProperty, value);
        }

        public static readonly BindableProperty InCartonProperty = BindableProperty.Create("InCarton", typeof(string),
            typeof(Custom_InPalletList), "");

        public string InCarton
        {
            get => (string)GetValue(InCartonProperty);
            set => SetValue(InCartonProperty, value);
        }

        public static readonly BindableProperty InRateProperty = BindableProperty.Create("InRate", typeof(string),
            typeof(Custom_InPalletList), "");

        public string InRate
        {
            get => (string)GetValue(InRateProperty);
            set => SetValue(InRateProperty, value);
        }

        /// <summary>
        /// Private here, unlike the two cells above, so only this class can reach these labels.
        /// </summary>
        private Label palletL;
        private Label palletqL;
        private Label checkqL;
        private Label cartonL;
        private Label rateL;

        public Custom_InPalletList()
        {
            var gridL = new Grid();
            palletL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            palletqL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            checkqL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            cartonL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            rateL = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Added without a position, so the pallet label lands in the grid's default cell,
            // column 0 and row 0, next to the explicitly placed labels.
            gridL.Children.Add(palletL);
            gridL.Children.Add(palletqL, 1, 0);
            gridL.Children.Add(checkqL, 2, 0);
            gridL.Children.Add(cartonL, 3, 0);
            gridL.Children.Add(rateL, 4, 0);
            // Star widths 1, 2, 2, 2, 3 add up to 10. The pallet number gets 10%, the three
            // quantity columns 20% each, and the rate 30%.
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star)
            });
            gridL.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(3, GridUnitType.Star)
            });
            View = gridL;
        }

        /// <summary>
        /// Fills the labels and then picks one colour for all five of them. The same cell instance
        /// can receive several contexts, so both colours are always set explicitly.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                palletL.Text = InPalletNo;
                palletqL.Text = InPalletQ;
                checkqL.Text = InCheckQ;
                cartonL.Text = InCarton;
                rateL.Text = InRate;

                // Quantities are compared as text with an ordinal, case-sensitive equality, so
                // "05" and "5" count as different. With InPalletQ "10", an InCheckQ of "7" turns
                // the row red. An InCheckQ of "10", "0", null or "" leaves it black.
                if(!string.IsNullOrEmpty(InCheckQ) && !InCheckQ.Equals("0") &&
                    !InCheckQ.Equals(InPalletQ))
                {
                    // Every label in the row gets the same colour, so the whole row reads as
                    // flagged rather than a single cell.
                    palletL.TextColor = Color.Red;
                    palletqL.TextColor = Color.Red;
                    checkqL.TextColor = Color.Red;
                    cartonL.TextColor = Color.Red;
                    rateL.TextColor = Color.Red;
                }
                else
                {
                    // Black is set back explicitly. Without this, a cell that was red for one
                    // context would stay red after a context that does not match the condition.
                    palletL.TextColor = Color.Black;
                    palletqL.TextColor = Color.Black;
                    checkqL.TextColor = Color.Black;
                    cartonL.TextColor = Color.Black;
                    rateL.TextColor = Color.Black;
                }
            }
        }
    }
}
