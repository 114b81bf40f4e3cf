/*
 * Runs a step-by-step wizard defined by a TAssistantConfig, either passed in or read as XAML from
 * an XML file. The static entry points build the window, which shows the first step, lists the
 * step tree and binds Back, Next and Exit to routed commands. Each step's control implements
 * IStepControl and is customized, finalized or cancelled as the user moves. Finished steps are
 * stacked in _lExecutedSteps for Back and abort. A step may attach sub-steps at run time, which
 * changes numbering, successor order and the final step. Steps share data through a Hashtable, and
 * the dialog's result is read from it under RESULT_KEY.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Diagnostics;
using System.Xml;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;
using nsBELLATIA.nsFramework.ns35.nsLogging;
using nsBELLATIA.nsFramework.ns35.nsXml;
using nsBELLATIA.nsFramework.ns35.nsString;

namespace nsBELLATIA.nsFramework.ns35.nsAssistant
{
    /// <summary>
    /// Interaction logic for TAssistantWindow.xaml
    /// </summary>
    public partial class TAssistantWindow : Window
    {
        #region Private Fields
        /// <summary>
        /// Step tree of the wizard: the top-level Steps and any sub-steps attached at run time,
        /// walked for numbering, next-step lookup and the last-step test.
        /// </summary>
        private TAssistantConfig _acConfiguration;
        /// <summary>
        /// Steps the user has finished, in order. Back pops the last entry, abort cancels every
        /// entry, and the Back command is disabled while the list is empty.
        /// </summary>
        private List<TAssistantStepConfig> _lExecutedSteps;
        /// <summary>
        /// Control of the shown step; its CanFinalizeStep and HasSubStep decide whether Next is
        /// enabled and whether it reads Finish.
        /// </summary>
        private IStepControl _scCurrentControl;
        /// <summary>
        /// Config of the shown step, compared by reference against the tree to number it, find its
        /// successor and decide whether it is the last step.
        /// </summary>
        private TAssistantStepConfig _ascCurrentConfig;
        /// <summary>
        /// Parameters given to the entry point, handed unchanged to every step's CustomizeControl.
        /// </summary>
        private Object[] _a_Params;
        /// <summary>
        /// When false, Back, Next and Exit are all disabled and closing the window is refused; it
        /// is changed through IsStepControlEnabled.
        /// </summary>
        private Boolean _bIsStepControlEnabled;
        /// <summary>
        /// Shared data store for the steps; both shared-data accessors lock on this table.
        /// </summary>
        private Hashtable _dataExchangeTable;
        #endregion

        #region Private Methods
        /// <summary>
        /// The file must exist and is loaded as XML through the nsXml extension. XamlReader then
        /// parses its root element, and the result must be a TAssistantConfig or the cast throws.
        /// </summary>
        private static TAssistantConfig Load(String AIFilename)
        {
            if (String.IsNullOrEmpty(AIFilename))
            {
                throw new ArgumentNullException("AIFilename");
            }

            if (!File.Exists(AIFilename))
            {
                throw new FileNotFoundException(TAssistantWindowRES.Exception_FileNotFound, AIFilename);
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXIncludingAndRemoveXmlBaseAttributes(AIFilename);


            // The reader is closed in finally, so it is released whether parsing succeeds or
            // fails.
            XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
            try
            {
                return (TAssistantConfig)XamlReader.Load(reader);
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Private, so windows come only from ShowDialogWithResult, which has already checked that
        /// the config has at least one step, since InitFirstStep reads Steps[0].
        /// </summary>
        private TAssistantWindow(TAssistantConfig AIConfiguration, params Object[] AIParams)
        {
            InitializeComponent();

            _acConfiguration = AIConfiguration;
            _a_Params = AIParams;

            _lExecutedSteps = new List<TAssistantStepConfig>();

            Title = AIConfiguration.WindowTitle.NullAsEmpty();

            // A width or height of zero or less keeps the size set in the XAML.
            if (AIConfiguration.DefaultWindowWidth > 0)
            {
                this.Width = AIConfiguration.DefaultWindowWidth;
            }

            if (AIConfiguration.DefaultWindowHeight > 0)
            {
                this.Height = AIConfiguration.DefaultWindowHeight;
            }

            // Created before InitFirstStep because the first step's CustomizeControl receives this
            // window, and the shared-data methods lock on this table.
            _dataExchangeTable = new Hashtable();

            // SetButtonCommands also turns the step control on, so the buttons can execute as soon
            // as the first step is shown.
            SetButtonCommands();
            InitFirstStep();
        }

        #region Set Commands

        /// <summary>
        /// Each button gets its own RoutedCommand bound on the button itself. WPF calls the
        /// matching CanExecute handler whenever commands are requeried and enables or disables the
        /// button from the result.
        /// </summary>
        private void SetButtonCommands()
        {
            _bIsStepControlEnabled = true;

            RoutedCommand previousCommand = new RoutedCommand();
            CommandBinding previousBinding = new CommandBinding(previousCommand, LastStepButtonExecute, LastStepButtonCanExecute);
            _bLastStep.CommandBindings.Add(previousBinding);
            _bLastStep.Command = previousCommand;

            RoutedCommand nextCommand = new RoutedCommand();
            CommandBinding nextBinding = new CommandBinding(nextCommand, NextStepButtonExecute, NextStepButtonCanExecute);
            _bNextStep.CommandBindings.Add(nextBinding);
            _bNextStep.Command = nextCommand;

            RoutedCommand exitCommand = new RoutedCommand();
            CommandBinding exitBinding = new CommandBinding(exitCommand, ExitButtonExecute, ExitButtonCanExecute);
            _bExit.CommandBindings.Add(exitBinding);
            _bExit.Command = exitCommand;
        }

        #endregion

        #region Step-Functionailty

        #region List View and step control

        /// <summary>
        /// Shows the first top-level step with no previous control, then builds the list so its
        /// selection can match the _ascCurrentConfig that ShowStepControl has just set.
        /// </summary>
        private void InitFirstStep()
        {
            ShowStepControl(_acConfiguration.Steps[0], null);
            BuildListView();
        }

        /// <summary>
        /// Rebuilt from scratch after every move, because sub-steps may have been attached or
        /// cleared since the last build.
        /// </summary>
        private void BuildListView()
        {
            _lbSteps.Items.Clear();

            BuildListViewItems(_acConfiguration.Steps);
        }

        /// <summary>
        /// Adds items depth-first, so each step is followed by its sub-steps. For top-level A and
        /// B, where B has sub-steps B1 and B2, the list reads "1. A", "2. B", "2.1. B1", "2.2. B2",
        /// and the item for the current config is selected.
        /// </summary>
        private void BuildListViewItems(List<TAssistantStepConfig> AISteps)
        {
            if (AISteps == null)
            {
                return;
            }

            foreach (TAssistantStepConfig asc in AISteps)
            {
                ListBoxItem lbi = new ListBoxItem();
                lbi.Content = GetStepNumber(asc, _acConfiguration.Steps) + " " + asc.Name;
                lbi.ToolTip = asc.Description;
                _lbSteps.Items.Add(lbi);

                if (asc == _ascCurrentConfig)
                {
                    _lbSteps.SelectedItem = lbi;
                }

                BuildListViewItems(asc.GetSubSteps());
            }
        }
        #endregion 
        /// <summary>
        /// The control must implement IStepControl. It replaces the container's content, the header
        /// shows number and name, and CustomizeControl then receives the previous step's control,
        /// this window and the entry parameters. Any exception goes to the exception-handling
        /// policy instead of propagating.
        /// </summary>
        private void ShowStepControl(TAssistantStepConfig AIConfig, Control AIPreviousStep)
        {
            try
            {
                _ascCurrentConfig = AIConfig;

                _scCurrentControl = AIConfig.UserControl as IStepControl;

                if (_scCurrentControl == null)
                {
                    throw new InvalidOperationException(string.Format(TAssistantWindowRES.Exception_StepControlIsNull, AIConfig.Name));
                }

                _dpControlContainer.Children.Clear();
                _dpControlContainer.Children.Add(AIConfig.UserControl);

                _lHeaderLabel.Content = GetStepNumber(AIConfig, _acConfiguration.Steps) + " " + AIConfig.Name;
                _lHeaderLabel.ToolTip = AIConfig.Description;

                // Runs after the control is in the container and the header is set; AIPreviousStep
                // is null for the first step.
                _scCurrentControl.CustomizeControl(AIPreviousStep, this, _a_Params);

            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }
        }

        /// <summary>
        /// For a top-level step the result is the next top-level step, or null after the last one;
        /// for any other step the overload searches the sub-step lists.
        /// </summary>
        private TAssistantStepConfig GetNextStep(TAssistantStepConfig AICurrent)
        {
            if (_acConfiguration.Steps.Contains(AICurrent))
            {
                int currentIndex = _acConfiguration.Steps.IndexOf(AICurrent);
                currentIndex++;

                if (currentIndex >= _acConfiguration.Steps.Count)
                {
                    return null;
                }

                return _acConfiguration.Steps[currentIndex];
            }

            return GetNextStep(AICurrent, _acConfiguration.Steps);
        }

        /// <summary>
        /// Searches recursively for the list that directly holds AICurrent and returns the
        /// following sibling. For a last child it returns the step after the parent via
        /// GetNextStep(asc), which climbs further as needed. Example: with top-level A, B, C and B
        /// holding B1, B2, B1 is followed by B2, B2 by C, and C by null. Returns null when
        /// AICurrent is not in this subtree.
        /// </summary>
        private TAssistantStepConfig GetNextStep(TAssistantStepConfig AICurrent, List<TAssistantStepConfig> AISteps)
        {
            if (AISteps == null)
            {
                return null;
            }

            foreach (TAssistantStepConfig asc in AISteps)
            {
                if (asc.GetSubSteps().Contains(AICurrent))
                {
                    int currentInternalIndex = asc.GetSubSteps().IndexOf(AICurrent);

                    currentInternalIndex++;

                    if (currentInternalIndex < asc.GetSubSteps().Count)
                    {
                        return asc.GetSubSteps()[currentInternalIndex];
                    }

                    return GetNextStep(asc);
                }

                TAssistantStepConfig foundStep = GetNextStep(AICurrent, asc.GetSubSteps());

                if (foundStep != null)
                {
                    return foundStep;
                }
            }

            return null;
        }

        /// <summary>
        /// A direct match yields its 1-based index plus a dot, and a match found in a sub-step list
        /// is prefixed with its parent's index. Example: B2, the second sub-step of the second
        /// top-level step, gives "2." from the inner call and "2.2." overall. A step not in the
        /// tree gives null, so the header then shows only a space and the name.
        /// </summary>
        private String GetStepNumber(TAssistantStepConfig AIConfig, List<TAssistantStepConfig> AISteps)
        {
            if (AISteps == null)
            {
                return null;
            }

            if (AISteps.Contains(AIConfig))
            {
                Int32 index = AISteps.IndexOf(AIConfig) + 1;

                return index.ToString() + ".";
            }

            foreach (TAssistantStepConfig asc in AISteps)
            {
                String subStepNumber = GetStepNumber(AIConfig, asc.GetSubSteps());

                if (!String.IsNullOrEmpty(subStepNumber))
                {
                    return (AISteps.IndexOf(asc) + 1).ToString() + "." + subStepNumber;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks for confirmation with No as the default, and returns false only when the user
        /// declines. On Yes the current step is cancelled, then every executed step, and true is
        /// returned even if a cancel threw, since those exceptions go to the policy.
        /// </summary>
        private Boolean AbortAssistant()
        {
            try
            {
                MessageBoxResult dr = MessageBox.Show(TAssistantWindowRES.Value_SecurityQuery, TAssistantWindowRES.Value_SecurityQueryHeader, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (dr != MessageBoxResult.Yes)
                {
                    return false;

                }

                if (_scCurrentControl != null)
                {
                    _scCurrentControl.CancelStep();
                }

                AbortExecutedSteps();
            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }

            return true;
        }

        /// <summary>
        /// Cancels executed steps from first to last. Each cancel has its own try, so one failure
        /// does not stop the rest, and configs whose control is not an IStepControl are skipped.
        /// </summary>
        private void AbortExecutedSteps()
        {
            foreach (TAssistantStepConfig item in _lExecutedSteps)
            {
                try
                {
                    IStepControl itemControl = item.UserControl as IStepControl;

                    if (itemControl == null)
                    {
                        continue;
                    }

                    itemControl.CancelStep();

                }
                catch (Exception ex)
                {
                    ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
                }
            }
        }

        /// <summary>
        /// Follows the last entry of each list down into its sub-steps until it reaches a step
        /// without any. Last() on an empty list throws, and that exception, like any other here, is
        /// handled by the policy and gives null.
        /// </summary>
        private TAssistantStepConfig GetLastStep(List<TAssistantStepConfig> AISteps)
        {
            try
            {
                TAssistantStepConfig tmpAsc = AISteps.Last<TAssistantStepConfig>();

                if (tmpAsc.GetSubSteps() == null || tmpAsc.GetSubSteps().Count < 1)
                {
                    return tmpAsc;
                }

                return GetLastStep(tmpAsc.GetSubSteps());
            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }
            return null;
        }

        /// <summary>
        /// True only when the shown control will add no sub-steps and its config is the same object
        /// as the deepest last step of the current tree. This switches Next to Finish and makes
        /// Next close the dialog with true.
        /// </summary>
        private Boolean IsCurrentStepLastStep()
        {
            if (_scCurrentControl == null)
            {
                return false;
            }

            if (_scCurrentControl.HasSubStep())
            {
                return false;
            }

            if (_ascCurrentConfig == null)
            {
                return false;
            }

            if (_ascCurrentConfig != GetLastStep(_acConfiguration.Steps))
            {
                return false;
            }

            return true;
        }
        #endregion

        #endregion Private Methods
        /// <summary>
        /// Liest die Datei aus AIConfigurationFile ein und führt den dort festgelegt Assistenten durch
        /// </summary>
        /// <param name="AIConfigurationFile"></param>
        /// <param name="AIOwner">Null, der Eigentümer dieses Dialogs</param>
        /// <param name="AIParams">null, Parameter, die an die einzelnen Steps weitergegeben werden sollen</param>
        public static TAssistantResult<TypeResultData> ShowDialogWithResult<TypeResultData>(String AIConfigurationFile, Window AIOwner, params Object[] AIParams)
        {
            // Load runs outside any handler here, so file and parse errors reach the caller
            // unlogged.
            if (String.IsNullOrEmpty(AIConfigurationFile))
            {
                throw new ArgumentNullException("AIConfigurationFile");
            }

            //do not try-catch-block, handle exception silently in outer method
            TAssistantConfig acConfig = Load(AIConfigurationFile);
            return ShowDialogWithResult<TypeResultData>(acConfig, AIOwner, AIParams);
        }

        /// <summary>
        /// Führt den Assistent der Konfiguration aus AIConfig durch
        /// </summary>
        /// <returns>Liste der benutzten Steps im TAssistent</returns>
        /// AIOwner : Der Eigentümer dieses Dialogs.
        /// AIParams: Parameter, die an die einzelnen Steps weitergegeben werden sollen.
        public static TAssistantResult<TypeResultData> ShowDialogWithResult<TypeResultData>(TAssistantConfig AIConfig, Window AIOwner, params Object[] AIParams)
        {
            // These checks run before the try block, so their exceptions are thrown without being
            // logged.
            if (AIConfig == null)
            {
                throw new ArgumentNullException(TAssistantWindowRES.Exception_ConfigIsNull);
            }

            if (AIConfig.Steps == null)
            {
                throw new ArgumentException(TAssistantWindowRES.Exception_ConfigStepsIsEmpty);
            }

            if (AIConfig.Steps.Count < 1)
            {
                throw new ArgumentException(TAssistantWindowRES.Exception_ConfigStepsIsEmpty);
            }

            try
            {
                TAssistantWindow twWindow = new TAssistantWindow(AIConfig, AIParams);

                if (AIOwner != null)
                {
                    twWindow.Owner = AIOwner;
                }
                // Seeds the result key with the type's default after the window is built, so
                // reading it back never fails for a missing key, even when no step wrote it.
                // During the first step's CustomizeControl the key does not exist yet.
                twWindow.SetOrUpdateSharedData<TypeResultData>(RESULT_KEY, default(TypeResultData));

                bool? bReturnValue = twWindow.ShowDialog();
                // Only a ShowDialog result of true counts as success; false and null both give
                // false, and the shared value is returned either way.
                return new TAssistantResult<TypeResultData>(bReturnValue.GetValueOrDefault() && bReturnValue.HasValue, twWindow.GetSharedData<TypeResultData>(RESULT_KEY));

             }
             catch (Exception ex)
             {
                // Failures while building or running the dialog are logged as errors and rethrown
                // unchanged.
                TLogger.Write(ex, TraceEventType.Error);
                throw;
             }
         }

        /// <summary>
        /// Führt den Assistent aus der Konfigurationsdatei AIConfigurationFile durch
        /// </summary>
        public static bool Show(String AIConfigurationFile, Window AIOwner, params Object[] AIParams)
        {
            if (String.IsNullOrEmpty(AIConfigurationFile))
            {
                throw new ArgumentNullException("AIConfigurationFile");
            }

            // Runs the dialog with an Object result. Any load or run failure is handled by the
            // policy and returns false, so failure and cancellation both give false.
            try
            {
                TAssistantConfig acConfig = Load(AIConfigurationFile);
                TAssistantResult<Object> result = ShowDialogWithResult<Object>(acConfig, AIOwner, AIParams);

                return result.DialogResult;
            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }

            return false;
        }
        #region Properties
        /// <summary>
        /// GetSet: Ist im Moment eine Eingabe des Users erlaubt-
        /// Setzt/ liest, ob im Moment am Step-Control gearbeitet werden kann( z.B. bei Show.EingabeCheck, bei dem dieses auf FALSE gesetzt wird)
        /// </summary>
        public Boolean IsStepControlEnabled
        {
            get { return _bIsStepControlEnabled; }
            // Requerying after each change makes the three CanExecute handlers run again, so the
            // buttons update at once.
            set { _bIsStepControlEnabled = value; CommandManager.InvalidateRequerySuggested(); }
        }
        #endregion Properties

        #region Events

        /// <summary>
        /// Closes only after the user confirms the abort. Setting DialogResult first lets
        /// Window_Closing pass without asking again.
        /// </summary>
        private void ExitButtonExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!AbortAssistant())
            {
                return;
            }

            this.DialogResult = false;
            this.Close();
        }

        private void ExitButtonCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!_bIsStepControlEnabled)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// A close with DialogResult already set, by Finish or Exit, goes through. Any other close,
        /// such as from the title bar, asks the abort question only while the step control is
        /// enabled. On Yes the result becomes false; otherwise the close is cancelled.
        /// </summary>
        private void Window_Closing(Object sender, CancelEventArgs e)
        {
            if (DialogResult != null)
            {
                return;
            }

            if (_bIsStepControlEnabled && AbortAssistant())
            {
                DialogResult = false;
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Back cancels the shown step, restores the most recently executed step's control and
        /// config, and removes that step from _lExecutedSteps. Its sub-steps are reset to an empty
        /// array, so they drop out of numbering and the list until Next lets the control supply
        /// them again. The restored control is not customized again.
        /// </summary>
        private void LastStepButtonExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            if (_lExecutedSteps.Count < 1)
            {
                return;
            }

            try
            {
                _dpControlContainer.Children.Clear();

                _scCurrentControl.CancelStep();

                TAssistantStepConfig asc = _lExecutedSteps.Last<TAssistantStepConfig>();

                _dpControlContainer.Children.Add(asc.UserControl);

                _scCurrentControl = asc.UserControl as IStepControl;
                _ascCurrentConfig = asc;
                _ascCurrentConfig.SetSubSteps(new TAssistantStepConfig[0]);

                _lExecutedSteps.Remove(asc);

                _lHeaderLabel.Content = GetStepNumber(asc, _acConfiguration.Steps) + " " + asc.Name;
                _lHeaderLabel.ToolTip = asc.Description;

                BuildListView();

            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }
        }

        private void LastStepButtonCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (!_bIsStepControlEnabled)
            {
                return;
            }

            if (_lExecutedSteps == null)
            {
                return;
            }

            if (_lExecutedSteps.Count < 1)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// The step must allow finalizing, and FinalizeStep must return true. On the last step the
        /// dialog closes with true. Otherwise the next step is either the first of the sub-steps
        /// the control now supplies, which are attached to its config, or the config's successor in
        /// the tree.
        /// </summary>
        private void NextStepButtonExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!_scCurrentControl.CanFinalizeStep)
            {
                return;
            }

            try
            {
                if (!_scCurrentControl.FinalizeStep())
                {
                    return;
                }

                if (IsCurrentStepLastStep())
                {
                    DialogResult = true;
                    Close();
                    return;
                }

                // Recorded before the next step is found, so Back returns to this step; the Finish
                // path above never records the step.
                _lExecutedSteps.Add(_ascCurrentConfig);

                TAssistantStepConfig nextStep = null;

                if (_scCurrentControl.HasSubStep())
                {
                    TAssistantStepConfig[] subSteps = _scCurrentControl.GetSubSteps();

                    _ascCurrentConfig.SetSubSteps(subSteps);

                    nextStep = subSteps[0];
                }
                else
                {
                    nextStep = GetNextStep(_ascCurrentConfig);
                }

                // A null successor leaves the current step on screen.
                if (nextStep == null)
                {
                    return;
                }

                // The finished step's control is passed on to the new step's CustomizeControl.
                ShowStepControl(nextStep, _ascCurrentConfig.UserControl);

                BuildListView();
            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }
        }

        /// <summary>
        /// On every requery this also relabels the button as Finish or Next before deciding whether
        /// it is enabled. The relabelling is guarded, so its failures do not stop the enable check.
        /// </summary>
        private void NextStepButtonCanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (IsCurrentStepLastStep())
                {
                    _bNextStep.Content = TAssistantWindowRES.Value_FinishButtonText;
                }
                else
                {
                    _bNextStep.Content = TAssistantWindowRES.Value_NextButtonText;
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(TAssistantWindowRES.Exception_PolicyName);
            }

            e.CanExecute = false;

            if (!_bIsStepControlEnabled)
            {
                return;
            }

            if (_scCurrentControl == null)
            {
                return;
            }

            if (!_scCurrentControl.CanFinalizeStep)
            {
                return;
            }

            e.CanExecute = true;
        }
        #endregion Events

        #region Assistant Service

        /// <summary>
        /// Service, der den einzelnen Steps zur Verfügung gestellt wird, mit einem Dictionary, in das beliebige Daten geschrieben werden können
        /// Diese Daten sind für alle Steps zugreifbar
        /// </summary>
        public void SetOrUpdateSharedData<TypeData>(String AIKey, TypeData AIData)
        {
            // Adds or replaces the value under AIKey while holding the table lock; any value, null
            // included, is stored.
            lock(_dataExchangeTable)
            {
                if(_dataExchangeTable.ContainsKey(AIKey))
                {
                    _dataExchangeTable[AIKey] = AIData;
                }
                else
                {
                    _dataExchangeTable.Add(AIKey, AIData);
                }
            }
        }

        /// <summary>
        /// Service, der den einzelnen Steps zur Verfügung gestellt wird, mit einem Dictionary, um die beliebigen Daten auszulesen
        /// Diese Daten sind für alle Steps zugreifbar
        /// </summary>
        public TypeData GetSharedData<TypeData>(String AIKey)
        {
            TypeData lData;

            // A missing key and a stored value that cannot be cast to TypeData both surface as
            // InvalidOperationException; for a failed cast the cast error is the inner exception.
            lock(_dataExchangeTable)
            {
                if(!_dataExchangeTable.ContainsKey(AIKey))
                {
                    throw new InvalidOperationException(String.Format(TAssistantWindowRES.Exception_KeyNotFound, AIKey));
                }

                try
                {
                    lData = (TypeData)_dataExchangeTable[AIKey];
                }
                catch(InvalidCastException ex)
                {
                    throw new InvalidOperationException(String.Format(TAssistantWindowRES.Exception_KeyNotOfType, AIKey, typeof(TypeData)), ex);
                }
            }

            return lData;
        }
        #endregion Service

        /// <summary>
        /// Key under which ShowDialogWithResult seeds and then returns the result. A step returns
        /// data by writing it with SetOrUpdateSharedData under this key and with the same type.
        /// </summary>
        public const string RESULT_KEY = "0AA6EF2C-1872-4e2c-807F-3AD8B0A421C2";
    }
}
