/*
 * Opens a window with one button per sensor in the model, laid out one per grid row. The rows must
 * be added before the buttons that are placed in them. Each button's Tag carries the sensor's
 * internal name, which click handlers can read from the sender. Both events are raised with a null
 * check, so having no subscriber is allowed.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using SummaryApp.Utility;

namespace SummaryApp
{
    /// <summary>
    /// Interaction logic for SensorSelector.xaml
    /// </summary>
    public partial class SensorSelector : Window
    {
        public event EventHandler SelectionClosed;
        public event EventHandler SensorButtonClicked;

        
        private TELLEMEXDataModel dataModel;
        private int NoOfSensors;

        public SensorSelector(TELLEMEXDataModel model)
        {
            InitializeComponent();
            dataModel = model;
            NoOfSensors = model.SensorDataList.Count;
            InitializeRows();
            AddButtons();
        }

        private void InitializeRows()
        {
            for (int i = 0; i < NoOfSensors; i++)
            {
                this.ButtonGrid.RowDefinitions.Add(new RowDefinition());
            }
        }
        private void AddButtons()
        {
            for (int i= 0; i < NoOfSensors; i++)
            {
                Button button = new Button();
                button.Height = 40;
                button.Content = dataModel.SensorDataList[i].sensorName;
                // The display name is shown, but the internal name travels in Tag for matching
                // against SensorDataList.
                button.Tag = dataModel.SensorDataList[i].internalSensorName;
                button.Click += Sensor_Button_Click;
                Grid.SetRow(button, i);
                Grid.SetColumn(button, 0);
                ButtonGrid.Children.Add(button);
            }
        }

        private void Sensor_Button_Click(object sender,RoutedEventArgs e)
        {
            // The sender passed on is the clicked Button, so subscribers can read its Tag.
            SensorButtonClicked?.Invoke(sender, e);
        }
        public void clk_CloseSelection(object sender, RoutedEventArgs e)
        {
            SelectionClosed?.Invoke(sender, e);
        }
    }
}
