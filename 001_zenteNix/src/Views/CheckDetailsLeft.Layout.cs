/*
 * Builds in code the scrolling left panel of check details, grouping bound captions and values
 * into sections.
 */
using Xamarin.Forms;

namespace zenteNix.Views {

    public partial class CheckDetailsLeft : BaseView {

        private ScrollView _MainScrollViewLeft;
        private StackLayout _StackAddress;

        /// <summary>
        /// Builds the panel in code; the resource fields are set only after all sections exist.
        /// </summary>
        private void InitializeComponent() {
            var sectionColor = new Color(0.909803926944733, 0.909803926944733, 0.909803926944733, 1.0);

            IValueConverter FindConverter(string key) {
                if (Resources != null && Resources.TryGetValue(key, out var resource))
                    return (IValueConverter)resource;
                return (IValueConverter)Application.Current.Resources[key];
            }

            StackLayout CreateSection() {
                return new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = sectionColor,
                    Padding = new Thickness(10.0)
                };
            }

            Label CreateCaption(string key, string stringFormat = "{0} :") {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding("Translate[" + key + "]", stringFormat: stringFormat));
                label.FontAttributes = FontAttributes.Bold;
                label.LineBreakMode = LineBreakMode.MiddleTruncation;
                label.Margin = new Thickness(0.0, 0.0, 2.0, 0.0);
                return label;
            }

            Label CreateValue(string path) {
                var label = new Label();
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            FlexLayout CreateRow(params View[] children) {
                var row = new FlexLayout { Wrap = FlexWrap.Wrap };
                foreach (var child in children)
                    row.Children.Add(child);
                return row;
            }

            var mainScrollView = new ScrollView { Orientation = ScrollOrientation.Vertical };
            var mainStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 1.0
            };

            // Check header
            var headerSection = CreateSection();
            var checkTypeLabel = new Label();
            checkTypeLabel.SetBinding(Label.TextProperty, "CheckTypeDisplay");
            checkTypeLabel.FontAttributes = FontAttributes.Bold;
            checkTypeLabel.TextColor = new Color(0.180392161011696, 0.800000011920929, 0.443137258291244, 1.0);
            headerSection.Children.Add(checkTypeLabel);
            headerSection.Children.Add(CreateValue("CheckTitle"));
            headerSection.Children.Add(CreateRow(CreateCaption("IS_starttime"), CreateValue("StartDateTimeDisplayed")));
            headerSection.Children.Add(CreateRow(CreateCaption("IS_endtime"), CreateValue("EndDateTimeDisplayed")));
            mainStack.Children.Add(headerSection);

            // Contract
            var contractSection = CreateSection();
            contractSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStock", converter: FindConverter("OppositeConverter")));
            contractSection.Children.Add(CreateRow(CreateCaption("IS_contractno"), CreateValue("ContractID")));
            var branchLabel = CreateValue("Contract.Branch.Name");
            branchLabel.LineBreakMode = LineBreakMode.TailTruncation;
            contractSection.Children.Add(CreateRow(CreateCaption("IS_branch"), branchLabel));
            contractSection.Children.Add(CreateRow(CreateCaption("IS_EquipmentOutItemViewModel"), CreateValue("RentingEquipmentOutList.TotalCount")));
            contractSection.Children.Add(CreateRow(CreateCaption("IS_EquipmentOutItemViewModel", null), CreateCaption("IS_SLO"), CreateValue("SubleaseEquipmentOutList.TotalCount")));
            mainStack.Children.Add(contractSection);

            // Instructions
            var instructionsSection = CreateSection();
            var instructionsStack = new StackLayout { Orientation = StackOrientation.Vertical };
            instructionsStack.Children.Add(CreateCaption("IS_instructions"));
            instructionsStack.Children.Add(CreateValue("Instructions"));
            instructionsSection.Children.Add(instructionsStack);
            mainStack.Children.Add(instructionsSection);

            // Customer
            var customerSection = CreateSection();
            customerSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStock", converter: FindConverter("OppositeConverter")));
            customerSection.Children.Add(CreateRow(CreateCaption("IS_customername"), CreateValue("Contract.CustomerName")));
            customerSection.Children.Add(CreateRow(CreateCaption("IS_signaturecustomername"), CreateValue("SignatoryName")));
            customerSection.Children.Add(CreateRow(CreateCaption("IS_phone"), CreateValue("Contract.CustomerAddress.Phone")));
            var mobileRow = CreateRow(CreateCaption("IS_mobile"), CreateValue("Contract.CustomerMobile"));
            mobileRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Contract.CustomerMobile", converter: FindConverter("IsNotEmptyConverter")));
            customerSection.Children.Add(mobileRow);
            var emailRow = CreateRow(CreateCaption("IS_email"), CreateValue("Contract.CustomerEmail"));
            emailRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Contract.CustomerEmail", converter: FindConverter("IsNotEmptyConverter")));
            customerSection.Children.Add(emailRow);
            mainStack.Children.Add(customerSection);

            // Site address
            var addressSection = CreateSection();
            addressSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStock", converter: FindConverter("OppositeConverter")));
            var stackAddress = new StackLayout { Orientation = StackOrientation.Horizontal };
            var addressStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            addressStack.Children.Add(CreateCaption("IS_addressbuildingsite"));
            addressStack.Children.Add(CreateValue("Contract.CustomerAddress.Name"));
            var streetLabel = CreateValue("Contract.CustomerAddress.Address");
            streetLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            addressStack.Children.Add(streetLabel);
            var cityStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            var zipCodeLabel = CreateValue("Contract.CustomerAddress.ZipCode");
            zipCodeLabel.Margin = new Thickness(0.0, 0.0, 2.0, 0.0);
            cityStack.Children.Add(zipCodeLabel);
            cityStack.Children.Add(CreateValue("Contract.CustomerAddress.City"));
            addressStack.Children.Add(cityStack);
            addressStack.Children.Add(CreateValue("Contract.CustomerAddress.Country"));
            stackAddress.Children.Add(addressStack);
            var markerImage = new Image {
                Source = ImageSource.FromFile("Marker_Black.png"),
                HorizontalOptions = LayoutOptions.End
            };
            markerImage.SetBinding(VisualElement.IsVisibleProperty, "Contract.IsLonLat");
            stackAddress.Children.Add(markerImage);
            addressSection.Children.Add(stackAddress);
            mainStack.Children.Add(addressSection);

            // Equipment
            var equipmentSection = CreateSection();
            var equipmentIdRow = CreateRow(CreateCaption("IS_equipmentid"), CreateValue("Equipment.ID"));
            equipmentIdRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSublease", converter: FindConverter("OppositeConverter")));
            equipmentSection.Children.Add(equipmentIdRow);
            var serialRow = CreateRow(CreateCaption("IS_serial"), CreateValue("Equipment.SerialNumber"));
            serialRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSublease", converter: FindConverter("OppositeConverter")));
            equipmentSection.Children.Add(serialRow);
            equipmentSection.Children.Add(CreateRow(CreateCaption("IS_registration_number"), CreateValue("Equipment.PlateNumber")));
            var fleetRow = CreateRow(CreateCaption("IS_fleet_no"), CreateValue("Equipment.FleetID"));
            fleetRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSublease", converter: FindConverter("OppositeConverter")));
            equipmentSection.Children.Add(fleetRow);
            equipmentSection.Children.Add(CreateRow(CreateCaption("IS_nature"), CreateValue("Equipment.Nature.Description")));
            equipmentSection.Children.Add(CreateRow(CreateCaption("IS_make"), CreateValue("Equipment.Make.Description")));
            equipmentSection.Children.Add(CreateRow(CreateCaption("IS_model"), CreateValue("Equipment.Type")));
            mainStack.Children.Add(equipmentSection);

            // Release and meters
            var meterSection = CreateSection();
            meterSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStock", converter: FindConverter("OppositeConverter")));
            var releasedLabel = CreateValue("Contract.Note.OutLongDate");
            releasedLabel.LineBreakMode = LineBreakMode.TailTruncation;
            meterSection.Children.Add(CreateRow(CreateCaption("IS_released"), releasedLabel));
            meterSection.Children.Add(CreateRow(CreateCaption("is_outmeter"), CreateValue("Contract.Mouvement.OutCounter")));
            meterSection.Children.Add(CreateRow(CreateCaption("IS_returnmeter"), CreateValue("Contract.Mouvement.InCounter")));
            mainStack.Children.Add(meterSection);

            // Origin check information
            var originSection = CreateSection();
            originSection.VerticalOptions = LayoutOptions.FillAndExpand;
            var originStack = new StackLayout { Orientation = StackOrientation.Vertical };
            originStack.SetBinding(VisualElement.IsVisibleProperty, "IsReturn");
            var originTitleLabel = new Label();
            originTitleLabel.SetBinding(Label.TextProperty, "Translate[IS_infostartcheck]");
            originTitleLabel.FontAttributes = FontAttributes.Bold;
            originStack.Children.Add(originTitleLabel);
            var checkDateLabel = new Label();
            checkDateLabel.SetBinding(Label.TextProperty, new Binding("CheckOrigin.CheckDate", converter: FindConverter("DateTimeFormatConverter"), converterParameter: "D"));
            originStack.Children.Add(CreateRow(CreateCaption("IS_checkdate"), checkDateLabel));
            originStack.Children.Add(CreateRow(CreateCaption("IS_validatedby"), CreateValue("CheckOrigin.Checker.Name")));
            originStack.Children.Add(CreateRow(CreateCaption("IS_meterread"), CreateValue("CheckOrigin.MeterRead")));
            var counter2Row = CreateRow(CreateCaption("IS_counter2"), CreateValue("CheckOrigin.Counter2"));
            counter2Row.SetBinding(VisualElement.IsVisibleProperty, "IsCounter2Visible");
            originStack.Children.Add(counter2Row);
            var commentsStack = new StackLayout { Orientation = StackOrientation.Vertical };
            commentsStack.Children.Add(CreateCaption("IS_comments"));
            commentsStack.Children.Add(CreateValue("CheckOrigin.Comments"));
            originStack.Children.Add(commentsStack);
            var feedbackStack = new StackLayout { Orientation = StackOrientation.Vertical };
            feedbackStack.Children.Add(CreateCaption("IS_customerfeedbacks"));
            feedbackStack.Children.Add(CreateValue("CheckOrigin.CustomerComments"));
            originStack.Children.Add(feedbackStack);
            originSection.Children.Add(originStack);
            mainStack.Children.Add(originSection);

            mainScrollView.StyleId = "_MainScrollViewLeft";
            stackAddress.StyleId = "_StackAddress";
            _MainScrollViewLeft = mainScrollView;
            _StackAddress = stackAddress;

            mainScrollView.Content = mainStack;
            this.Content = mainScrollView;
        }
    }
}
