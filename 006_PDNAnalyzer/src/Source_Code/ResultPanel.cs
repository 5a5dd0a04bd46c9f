/*
 * Connects a simulator's mesh result to the panel's controls and sends the user's filter choices
 * back to it. InitControls copies the simulator's state into the controls. That state is the
 * result nets and layers, the voltage or current-density mode, the density unit and the auto or
 * manual scale. FilterMeshResult goes the other way and converts the checked display names back to
 * simulator names before calling the simulator. Init must run first, because it stores the
 * simulator and subscribes to MeshResultLoaded, which re-runs InitControls on the UI thread. While
 * controls are set from code, their change handlers are detached so that loading does not also
 * trigger a refilter.
 */
namespace PDNAnalyzer.Source_Code
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using DXP;
	using PDNAnalyzer.Common;

	public partial class ResultPanel : DXP.ServerPanelForm
	{
		/// <summary>
		/// Signature used to pass InitControls to Control.Invoke when the mesh event arrives off
		/// the UI thread.
		/// </summary>
		private delegate void UpdateControlsCallback();

		#region Private Members

		#region Misc

		/// <summary>
		/// Set only while FilterMeshResult talks to the simulator and refreshes the scale boxes;
		/// any FilterMeshResult call arriving meanwhile does nothing.
		/// </summary>
		bool isUpdatingMesh = false;
		/// <summary>
		/// Null until Init runs; most handlers check it and do nothing without it.
		/// </summary>
		SimulatorManager simulator;
        /// <summary>
        /// Cached so Simulator_MeshResultLoaded does not allocate a delegate on every event.
        /// </summary>
        UpdateControlsCallback initControlsCallback;

		#endregion

		#endregion

		public ResultPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Update panel by simulator
		/// </summary>
		/// <param name="simulator"></param>
		public void Init(SimulatorManager simulator)
		{
			// Passing the same simulator again leaves subscriptions and control values untouched.
			if (this.simulator == simulator)
				return;

			// The min/max boxes follow the Manual radio; when InitControls changes it,
			// AutoOrManualRadioButton_CheckedChanged sets them again.
			this.minTextBox.Enabled = this.manualRadioButton.Checked;
			this.maxTextBox.Enabled = this.manualRadioButton.Checked;
				
			//init data
			this.simulator = simulator;
			// Removing before adding keeps a single subscription on this simulator even if the
			// handler was attached before.
			this.simulator.MeshResultLoaded -= Simulator_MeshResultLoaded;
			this.simulator.MeshResultLoaded += Simulator_MeshResultLoaded;
            initControlsCallback = new UpdateControlsCallback(InitControls);

			//Init panel with mesh data
			InitControls();
		}

		/// <summary>
		/// Current density needs 0 &lt;= min &lt;= max with max above zero, so 2/2 passes and 0/0
		/// fails. Voltage only needs min &lt; max, so -1/1 passes and 2/2 fails.
		/// </summary>
		private bool IsManualMinMaxValid()
		{
			double minValue = minTextBox.TextValue;
			double maxValue = maxTextBox.TextValue;
			if (!voltageRadioButton.Checked)
			{
				return minValue <= maxValue && minValue >= 0 && maxValue > 0;
			}
			return minValue < maxValue;
		}

		/// <summary>
		/// initial the panel by simulator
		/// </summary>
		private void InitControls()
		{
            // Detached so that the Checked and SelectedIndex assignments below do not each call
            // FilterMeshResult; they are re-attached at the end.
            voltageRadioButton.CheckedChanged -= RadioButton_CheckedChanged;
            currentDensityRadioButton.CheckedChanged -= RadioButton_CheckedChanged;
            currentDensityUnitComboBox.SelectedIndexChanged -= CurrentDensityUnitComboBox_SelectedIndexChanged;
            FillNetLayerList();
			if (this.simulator != null)
			{
                voltageRadioButton.Checked = simulator.IsVoltageResult();
                currentDensityRadioButton.Checked = !simulator.IsVoltageResult();
                // The enum value is used directly as the combo index, matching the index-to-unit
                // mapping in FilterMeshResult (0 A/m^2, 1 A/mm^2, 2 A/mil^2).
                currentDensityUnitComboBox.SelectedIndex = (int)simulator.GetCurrentDencityResultUnit();
                autoRadioButton.Checked = !simulator.GetIsUseManualScaleValue();
                manualRadioButton.Checked = simulator.GetIsUseManualScaleValue();
                minTextBox.TextValue = simulator.GetMinScaleValue();
                maxTextBox.TextValue = simulator.GetMaxScaleValue();
                // The threshold box and Zoom To button only apply to current-density results.
                thresholderTextBox.Enabled = this.currentDensityRadioButton.Checked;
                buttonFlyTo.Enabled = thresholderTextBox.Enabled;
            }
            voltageRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            currentDensityRadioButton.CheckedChanged += RadioButton_CheckedChanged;
            currentDensityUnitComboBox.SelectedIndexChanged += CurrentDensityUnitComboBox_SelectedIndexChanged;
        }
        
        private void Simulator_MeshResultLoaded(object sender, EventArgs e)
        {
			// Events from a simulator this panel no longer shows are ignored.
			if (this.simulator == sender)
			{
				// Invoke runs InitControls synchronously on the UI thread; the return keeps it
				// from running a second time here.
				if (this.InvokeRequired)
				{
				    // Init subscribes before it creates the callback, so an event in between can
				    // still find it null.
				    if (this.initControlsCallback == null)
				    {
				        this.initControlsCallback = new UpdateControlsCallback(this.InitControls);
				    }
                    this.Invoke(this.initControlsCallback);
                    return;
				}

                InitControls();
            }
		}

		/// <summary>
		/// Get selected items in the <paramref name="listView"/>
		/// </summary>
		/// <param name="listView"></param>
		/// <returns></returns>
		private IEnumerable<string> GetSelectedItems(ListView listView)
		{
			// Collects checked items, not selected ones; returns an empty list when nothing is
			// checked.
			List<string> items = new List<string>();
			foreach (ListViewItem item in listView.CheckedItems)
			{
				items.Add(item.Text);
			}
			return items;
		}

		/// <summary>
		/// filter mesh result with selected items in panel
		/// </summary>
		private void FilterMeshResult()
		{
			// Everything below runs only with a simulator and when no filter pass is already in
			// progress.
			if (this.simulator != null && !isUpdatingMesh)
			{
				try
				{
					// The lists show display names, so checked nets and layers are converted back
					// to the names the simulator uses before filtering.
					IEnumerable<string> selectedItems = GetSelectedItems(this.netListView);
					selectedItems = ToSelectedResultNets(selectedItems);
					IEnumerable<string> selectedDisplayLayers = GetSelectedItems(this.layerListView);
					selectedDisplayLayers = ToSelectedResultLayers(selectedDisplayLayers);
                    
					// This check runs before the flag is set, so a bad manual range shows an error
					// and leaves the mesh as it was.
					if (this.manualRadioButton.Checked && !IsManualMinMaxValid())
					{
						DXP.Utils.ShowError("The scale min and max values are invalid", "");
						return;
					}

					this.isUpdatingMesh = true;
					// Index 0, and any other index such as -1 with nothing selected, falls back to
					// A/m^2.
					CurrentDensityUnit unit = CurrentDensityUnit.APerM2;
					if (this.currentDensityUnitComboBox.SelectedIndex == 1)
						unit = CurrentDensityUnit.APerMM2;
					else if (this.currentDensityUnitComboBox.SelectedIndex == 2)
						unit = CurrentDensityUnit.APerMil2;
					simulator.FilterMeshResult(selectedItems, selectedDisplayLayers,
						voltageRadioButton.Checked, manualRadioButton.Checked, minTextBox.TextValue, maxTextBox.TextValue, unit);
					// In auto mode the simulator picks the scale, and the boxes are refreshed to
					// show it; a later switch to manual starts from those numbers.
					if (autoRadioButton.Checked)
					{
						minTextBox.TextValue = this.simulator.GetMinScaleValue();
						maxTextBox.TextValue = this.simulator.GetMaxScaleValue();
					}
				}
				finally
				{
					// Clears the flag even when the simulator throws; the exception still
					// propagates to the caller.
					this.isUpdatingMesh = false;
				}
			}
		}

		private double GetValueFromTextBox(TextBox textBox)
		{
			double value;
			// InvariantCulture makes "1.5" read as 1.5 whatever the system locale. On failure the
			// error is shown and TryParse has left value at 0, which is returned.
			if (!double.TryParse(textBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
			{
				DXP.Utils.ShowError("Not a valid value", "");
			}
			return value;
		}

		/// <summary>
		/// Wired to both the voltage and current-density radios, so it runs for each one whose
		/// Checked state changes.
		/// </summary>
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
				FilterMeshResult();
				this.thresholderTextBox.Enabled = this.currentDensityRadioButton.Checked;
				this.buttonFlyTo.Enabled = this.thresholderTextBox.Enabled;
		}

        /// <summary>
        /// The unit only matters in current-density mode. The threshold is rewritten from
        /// GetCurrentDensityUnitValue after FilterMeshResult has applied the new unit.
        /// </summary>
        private void CurrentDensityUnitComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (currentDensityRadioButton.Checked)
            {
                FilterMeshResult();
                thresholderTextBox.TextValue = simulator.GetCurrentDensityUnitValue(thresholderTextBox.TextValue);
            }
        }

		/// <summary>
		/// Fill a list view from <paramref name="items"/> for all items, and check them if they are in <paramref name="checkItems"/>
		/// </summary>
		/// <param name="listView"></param>
		/// <param name="items"></param>
		/// <param name="checkItems"></param>
		private void FillListView(ListView listView, IEnumerable<string> items, IEnumerable<string> checkItems)
		{
			// Clearing first means an empty source leaves an empty list; the early return also
			// skips the handler swap.
			listView.Items.Clear();
			if (items.Count() == 0)
				return;

			//disable event handler
			listView.BeginUpdate();
			// The designer does not attach ItemChecked, so this pairing is where the handler gets
			// attached; detaching first keeps it attached only once.
			listView.ItemChecked -= NetLayerFilter_ItemChecked;

			//fill layers
			foreach (string item in items)
			{
				var lvItem = listView.Items.Add(item);
				// Contains compares names exactly, so checkItems must be in the same display form
				// as items.
				lvItem.Checked = checkItems.Contains(item);
			}

			//resume event handler
			listView.ItemChecked += NetLayerFilter_ItemChecked;
			listView.EndUpdate();
		}

		/// <summary>
		/// convert names of nets on the layer to simulator's original name for display
		/// </summary>
		/// <param name="resultNets"></param>
		/// <returns></returns>
		private IEnumerable<string> ToDisplayNets(IEnumerable<string> resultNets)
		{
			// Without a simulator the names pass through unchanged.
			if (this.simulator != null)
			{
				List<string> nets = new List<string>();
				foreach (var item in resultNets)
				{
					nets.Add(simulator.GetOriginalString(item));
				}

				return nets;
			}

			return resultNets;
		}

		/// <summary>
		/// Convert names of layers on the board to their display names
		/// </summary>
		/// <param name="resultLayers"></param>
		/// <returns></returns>
		private IEnumerable<string> ToDisplayLayerNames(IEnumerable<string> resultLayers)
		{
			if (this.simulator != null)
			{
				List<string> layers = new List<string>();
				foreach (var item in resultLayers)
				{
					layers.Add(simulator.GetLayerName(item));
				}

				return layers;
			}

			return resultLayers;
		}

		/// <summary>
		/// Convert corrected nets which do not have invalid charaters in names
		/// </summary>
		/// <param name="selectedNets"></param>
		/// <returns></returns>
		private IEnumerable<string> ToSelectedResultNets(IEnumerable<string> selectedNets)
		{
			// Reverses ToDisplayNets so the simulator receives names it recognises.
			if (simulator != null)
			{
				List<string> nets = new List<string>();
				foreach (var item in selectedNets)
				{
					nets.Add(this.simulator.GetCorrectedString(item));
				}
				return nets;
			}

			return selectedNets;
		}

		/// <summary>
		/// Convert corrected layers which do not have invalid charaters in names
		/// </summary>
		/// <param name="selectedDisplayLayers"></param>
		/// <returns></returns>
		private IEnumerable<string> ToSelectedResultLayers(IEnumerable<string> selectedDisplayLayers)
		{
			if (simulator != null)
			{
				List<string> layers = new List<string>();
				foreach (var item in selectedDisplayLayers)
				{
					// Layer names are uppercased with the invariant culture after mapping, so the
					// simulator always receives uppercase layer names.
					layers.Add(this.simulator.GetODBLayerName(item).ToUpperInvariant());
				}
				return layers;
			}

			return selectedDisplayLayers;
		}
        
        /// <summary>
        /// Lists every result net and layer and checks those in the simulator's current filter.
        /// Both sides go through the same display conversion so FillListView's Contains matches
        /// them.
        /// </summary>
        private void FillNetLayerList()
        {
            FillListView(this.netListView, ToDisplayNets(simulator.GetSimulatorResultNets()), ToDisplayNets(simulator.GetFilteredResultNets()));
            FillListView(this.layerListView, ToDisplayLayerNames(simulator.GetSimulatorResultLayers()), ToDisplayLayerNames(simulator.GetFilteredResultLayers()));
        }
        
        /// <summary>
        /// The dialog opens in the solver results folder when it exists, otherwise in the working
        /// directory, and otherwise in the default location.
        /// </summary>
        private void LoadMeshButton_Click(object sender, EventArgs e)
        {
            if (this.simulator == null)
                return;

            using (var ofd = new OpenFileDialog())
            {
                if (Directory.Exists(this.simulator.GetWorkingDirectory()))
                {
                    ofd.InitialDirectory = this.simulator.GetWorkingDirectory();
                    if (Directory.Exists(this.simulator.GetSolverResultsFolder()))
                    {
                        ofd.InitialDirectory = this.simulator.GetSolverResultsFolder();
                    }
                }
                ofd.Filter = "*.json|*.json";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The current Voltage radio state goes with the load, and InitControls then
                    // re-reads every setting from the loaded result.
                    simulator.LoadMeshFromFile(ofd.FileName, voltageRadioButton.Checked);
                    InitControls();
                }
            }
        }
                
        private void ClearMeshButton_Click(object sender, EventArgs e)
        {
            if (this.simulator != null)
            {
                this.simulator.ClearMeshDisplay();
            }
        }

        /// <summary>
        /// Uses the same initial-folder rule as LoadMeshButton_Click but does not refresh the
        /// controls afterwards.
        /// </summary>
        private void LoadCSVButton_Click(object sender, EventArgs e)
        {
            if (this.simulator != null)
            {
                using (var ofd = new OpenFileDialog())
                {
                    if (Directory.Exists(this.simulator.GetWorkingDirectory()))
                    {
                        ofd.InitialDirectory = this.simulator.GetWorkingDirectory();
                        if (Directory.Exists(this.simulator.GetSolverResultsFolder()))
                        {
                            ofd.InitialDirectory = this.simulator.GetSolverResultsFolder();
                        }
                    }

                    ofd.Filter = "*.csv|*.csv";
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        this.simulator.LoadCSVFile(ofd.FileName);
                    }
                }
            }
        }

        private void ExploreButton_Click(object sender, EventArgs e)
        {
			if (this.simulator != null && Directory.Exists(this.simulator.GetWorkingDirectory()))
			{
				// The path is quoted so a directory with spaces reaches explorer as one argument.
				System.Diagnostics.Process.Start("explorer.exe", "\"" + this.simulator.GetWorkingDirectory() + "\"");
			}
		}

        /// <summary>
        /// Keeps asking the board for a point until ChooseLocation returns false. Each prompt shows
        /// the result of the previous pick, such as "valueType : value units, net; Location:
        /// (layer, i, j); Name: realNet", followed by the exit hint.
        /// </summary>
        private void ProbeButton_Click(object sender, EventArgs e)
        {
            int x = 0, y = 0;
            string DefaultMessage = "Click to get mesh information";
            string ExitTip = ". Right-click or press Esc to exit.";
            string start = DefaultMessage + ExitTip;
            while (this.simulator != null && this.simulator.Board.ChooseLocation(ref x, ref y, start))
            {
                int layerIndex, i, j;
                string realNet;
                double value;

                string valueType, units, net;
                if (simulator.GetMeshValueByPoint(x, y, out value, out layerIndex, out i, out j, out realNet, out valueType, out units, out net))
                {
                    string valueString = StringUtils.DoubleToEngineerString(value, 3);
                    string tip = string.Format("{0} : {1}{2}", valueType, valueString, units);
                    if (!string.IsNullOrEmpty(net))
                    {
                        tip += ", " + net;
                    }
                    tip += string.Format("; Location: ({0}, {1}, {2})", layerIndex, i, j);
                    tip += "; Name: " + realNet;
                    start = tip + ExitTip;
                }
                else
                {
                    // A click that hits no mesh cell resets the prompt to the default text.
                    start = DefaultMessage + ExitTip;
                }
            }
        }

        private void UpdateButton_Click(object sender, EventArgs e)
        {
            this.FilterMeshResult();
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
        }
                
        /// <summary>
        /// update mesh when the item in the net or layer listbox is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetLayerFilter_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Only a focused list, which means the user is clicking it, triggers filtering, and
            // each checkbox click refilters once.
            if ((sender as Control).Focused)
            {
                this.FilterMeshResult();
            }
        }

		/// <summary>
		/// Changes every checkbox with the handler detached; the caller then runs one
		/// FilterMeshResult instead of one per item.
		/// </summary>
		private void SetListViewCheckStatus(ListView listView, bool check)
		{
			//disable event handler
			listView.BeginUpdate();
			listView.ItemChecked -= NetLayerFilter_ItemChecked;

			foreach (ListViewItem item in listView.Items)
			{
				item.Checked = check;
			}

			//resume event handler
			listView.ItemChecked += NetLayerFilter_ItemChecked;
			listView.EndUpdate();
		}

		private void CheckAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The same context menu serves both lists; SourceControl tells which list it was
			// opened on.
			ListView listView = this.contextMenuStrip.SourceControl as ListView;
			if (listView != null)
			{
				SetListViewCheckStatus(listView, true);
				this.FilterMeshResult();
			}
		}

		private void ClearAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListView listView = this.contextMenuStrip.SourceControl as ListView;
			if (listView != null)
			{
				SetListViewCheckStatus(listView, false);
				this.FilterMeshResult();
			}
		}

		private void ScaleTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void RestoreViewButton_Click(object sender, EventArgs e)
		{
			if (this.simulator != null)
			{
				this.simulator.RestoreViewConfig();
			}
		}

        /// <summary>
        /// Min and max are only editable in manual mode.
        /// </summary>
        private void AutoOrManualRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.minTextBox.Enabled = this.manualRadioButton.Checked;
            this.maxTextBox.Enabled = this.manualRadioButton.Checked;
        }

        /// <summary>
        /// Refilters only if the simulator still reports the mesh in 3D mode after switching to the
        /// 2D view.
        /// </summary>
        private void View2DButton_Click(object sender, EventArgs e)
        {
            if (this.simulator != null)
            {
                this.simulator.SetPDNView(true);
                if (this.simulator.IsMeshIn3DMode())
                {
                    FilterMeshResult();
                }
            }
        }

        private void View3DButton_Click(object sender, EventArgs e)
        {
            if (this.simulator != null)
            {
                // Mirror of View2DButton_Click: refilters only if the mesh is not in 3D mode after
                // the switch.
                this.simulator.SetPDNView(false);
                if (!this.simulator.IsMeshIn3DMode())
                {
                    FilterMeshResult();
                }
            }
        }

        private void ButtonFlyTo_Click(object sender, EventArgs e)
        {
            if (this.simulator != null )
            {
                // The threshold is passed as typed, in whatever unit is currently selected in the
                // combo.
                this.simulator.ZoomToNextCurrentDencity(thresholderTextBox.TextValue);
            }
        }
    }
}
