/*
 * Loads a main document and an optional second document from streams into a shared data handler,
 * then lays out the loaded LV as an XPS document and passes it to PdfFilePrinter.PrintXpsToPdf.
 * PrintLV is the entry point. It reads both streams through ReadFiles, which detects each type,
 * decodes the text and loads it into the handler. Only if that succeeds does PrintLV run
 * QuickPrintCommandHandler on an STA thread. That handler calls PrintPrepare, which sets
 * visibility flags, item-builder styles and header and footer templates on the shared LVPrinter
 * and creates the document, before the pages are written to memory. QuickPrintCommandHandler
 * catches any exception and returns its text, which PrintLV turns into an Exception return code.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using BimBase;
using WinGAEB.Settings;
using FenveLin;

namespace PrintDll
{
	/// <summary>
	/// Print Interface for the 'WinLvPrint' 
	/// executable,
	/// from documents that have already been
	/// loaded. 
	/// </summary>
	public class DllPrinter
	{
		/// <summary>
		/// Shared printer: PrintPrepare configures it, and QuickPrintCommandHandler reads the
		/// finished XPS document from it and closes it.
		/// </summary>
		LVPrinter _lvPrinter = new LVPrinter();
		/// <summary>
		/// Holds the loaded documents. ReadFiles fills it, and PrintPrepare and
		/// SetPrintElementVisibility read file names, LV data and the data context from it.
		/// </summary>
		GAEB_XML_Handler _myDataHandler;
	    /// <summary>
	    /// Only the All and Temporary entries are used here. All supplies the baseline flags, and
	    /// Temporary receives the print flags that PrintPrepare turns into the view-state text.
	    /// </summary>
	    VisibilityCache _visibilityCaches = new VisibilityCache();

		#region Properties
		public LVPrinter LvPrinter
		{
			get { return _lvPrinter; }
			set { _lvPrinter = value; }
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Uses a fresh handler and registers the default print item builder.
		/// </summary>
		public DllPrinter() : this(null, true)
		{
		}

		/// <summary>
		/// Creates a new printer on the
		/// specified data handler
		/// </summary>
		/// <param name="dataHandler">Data handler to use, for this printer</param>
		/// <param name="bCreateItemBuilder">Create a 'DEFAULT' item builder, if none is available</param>
		public DllPrinter(GAEB_XML_Handler dataHandler, bool bCreateItemBuilder)
		{
			// A null handler is replaced by a new one built with null, so _myDataHandler is never
			// null afterwards.
			if (dataHandler == null)
			{
				_myDataHandler = new GAEB_XML_Handler(null);
			}
			else
			{
				_myDataHandler = dataHandler;
			}

			if (bCreateItemBuilder)
			{
				// PrintPrepare later selects the builder by this same name. When
				// bCreateItemBuilder is false, a builder must already be registered under
				// "PrintItemBuilder".
				LVItemBuilder bIB = new LVItemBuilder();
				LVItemBuilderManager.CreateItemBuilder("PrintItemBuilder", bIB);
			}
		}
		#endregion

		#region Public CommandHandler
		/// <summary>
		/// Each call builds its own DllPrinter, so no printer state carries over between calls.
		/// x84Stream may be null, but a null x83Stream gives File1NotFound. Returns the ReadFiles
		/// result unchanged when reading fails, and otherwise Ok unless printing produced error
		/// text.
		/// </summary>
		public static ResultObject PrintLV(
		    Stream x83Stream,
		    Stream x84Stream,
			string outputPath,
			string printerName)
		{
			string result;
			DllPrinter myObject = new DllPrinter();
			
			ResultObject ro = myObject.ReadFiles(x83Stream, x84Stream);

			if (ro.ReturnCode == ReturnCodes.Ok)
			{
				result = "";
				// WPF visuals and XPS writing need a single-threaded apartment, so printing runs
				// on its own STA thread. Join blocks until that thread ends, so the closure's
				// write to result is visible below.
				Thread pdfPrinterThread = new Thread(
					delegate()
					{
						result =
							myObject.QuickPrintCommandHandler(
								outputPath,
								printerName);
					});

				pdfPrinterThread.SetApartmentState(ApartmentState.STA);
				pdfPrinterThread.Start();
				pdfPrinterThread.Join();

				// QuickPrintCommandHandler returns null on success, so only non-empty text marks a
				// failure; it then overwrites the Ok code from ReadFiles.
				if (!string.IsNullOrEmpty(result))
				{
					ro.ReturnCode = ReturnCodes.Exception;
					ro.ReturnMessage = result;
				}
			} 
			return ro;
		}
		#endregion

		/// <summary>
		/// Both streams must be seekable, because each is read for type detection and then rewound
		/// before its content is read. Both documents are decoded before either is loaded, so a bad
		/// second stream returns its error before the main document from this call reaches the
		/// handler. The second document is loaded only when it decodes to non-empty text.
		/// </summary>
		public ResultObject ReadFiles(
		    Stream inputFileStreamX83,
		    Stream inputFileStreamX84)
		{
		    if (inputFileStreamX83 == null)
		    {
                return new ResultObject { ReturnCode = ReturnCodes.File1NotFound };
		    }

		    //check file type
		    Exception readFileType;
		    var curentFileType =
		        GAEB_XML_Handler.FileType(
		            inputFileStreamX83,
		            out readFileType);
		    if (readFileType != null)
            {
                return new ResultObject { ReturnCode = ReturnCodes.Exception, ReturnMessage = $"X83: {readFileType.GetType()}: {readFileType.Message}" };
		    }

		    // FileType has consumed part of the stream; rewinding lets GetFileContent start from
		    // the first byte.
		    inputFileStreamX83.Seek(0, SeekOrigin.Begin);

		    // read the file content
            ResultObject resultObject = GetFileContent(curentFileType, inputFileStreamX83);
            if (resultObject.ReturnCode != ReturnCodes.Ok)
            {
                return resultObject;
            }

		    var module1contentHandle = resultObject.ReturnMessage;
		    string module1contentPrice = "";

		    if (inputFileStreamX84 != null)
		    {
		        var curentFileTypeMod = GAEB_XML_Handler.FileType(
		            inputFileStreamX84,
		            out readFileType);

		        if (readFileType != null)
		        {
		            return new ResultObject
		            {
		                ReturnCode = ReturnCodes.Exception,
		                ReturnMessage = $"X84: {readFileType.GetType()}: {readFileType.Message}"
                    };
		        }

		        inputFileStreamX84.Seek(0, SeekOrigin.Begin);

                ResultObject resultObjectx84 = GetFileContent(curentFileTypeMod, inputFileStreamX84);
                if (resultObjectx84.ReturnCode != ReturnCodes.Ok)
                {
                    return resultObjectx84;
                }

                module1contentPrice = resultObjectx84.ReturnMessage;
		    }

		    // A stream that is not a FileStream has no name, so a placeholder holding only the
		    // extension is passed as the path.
		    string xmlPathX83 = @".x83";
		    FileStream fsX83 = inputFileStreamX83 as FileStream;
		    if (fsX83 != null)
		    {
		        xmlPathX83 = fsX83.Name;
		    }

            _myDataHandler.C_ReadGaebXmlString(
		        module1contentHandle,
                xmlPathX83);

		    if (!string.IsNullOrEmpty(module1contentPrice))
		    {
		        string xmlPathX84 = @".x84";
		        FileStream fsX84 = inputFileStreamX84 as FileStream;
		        if (fsX84 != null)
		        {
		            xmlPathX84 = fsX84.Name;
		        }

                ((FenveLin.LoadStatistics.tGaebLoadStatistics)_myDataHandler.GetLoadStatistics()).ClearQuoteStats();
		        // The statistics object must be a tGaebLoadStatistics, or the cast above throws
		        // InvalidCastException. The stats from loading the second document are added after
		        // the quote stats are cleared.
		        _myDataHandler.GetLoadStatistics().AddAllStats(
		            _myDataHandler.C_LoadAdditionalOffer(
		                module1contentPrice,
                        xmlPathX84));
		    }

            return new ResultObject { ReturnCode = ReturnCodes.Ok };
		}

	    /// <summary>
	    /// Maps the detected type to the decoded text. Unknown, other XML and CSV give
	    /// NoValidInputFile, GAEB 2000 gets its own code, and the text is only read for GAEB 90 and
	    /// for any other type, which is read in the encoding its XML declaration names.
	    /// </summary>
	    private ResultObject GetFileContent(string fileType, Stream inputStream)
	    {
            // The two reading branches set only ReturnMessage, so the code stays at whatever a new
            // ResultObject starts with, which ReadFiles compares with Ok.
            ResultObject rObj = new ResultObject();
	        switch (fileType)
	        {
	            case "unknown":
	            case "OTHERXML":
	            case "GAEBCSV":
	                rObj.ReturnCode = ReturnCodes.NoValidInputFile;
	                break;
	            case "GAEB90":
	                // GAEB 90 files use the DOS code page 850
	                rObj.ReturnMessage = new StreamReader(inputStream, Encoding.GetEncoding("CP850")).ReadToEnd();
	                break;
	            case "GAEB2000":
	                rObj.ReturnCode = ReturnCodes.GAEB2000;
	                break;
                default:
	                Exception readException;
	                rObj.ReturnMessage = GetStringFromXmlStream(inputStream, out readException);
	                // On a read error, the message holds the exception type and text instead of
	                // the content.
	                if (readException != null)
	                {
	                    rObj.ReturnCode = ReturnCodes.Exception;
	                    rObj.ReturnMessage = $"{readException.GetType()}: {readException.Message}";
	                }
                    break;
            }

	        return rObj;
        }

        /// <summary>
        /// Reads the stream twice: first with an XML reader just far enough to learn the encoding,
        /// then from the start as plain text in that encoding. Returns null and sets exception when
        /// the XML can't be parsed up to its first content node. Returns the partial result and
        /// sets exception when the text read fails. The stream must be seekable, and disposing the
        /// StreamReader also closes the stream, so it can't be read again afterwards.
        /// </summary>
        public string GetStringFromXmlStream(
            Stream inputFileStream,
            out Exception exception)
	    {
            exception = null;
            string result = null;

            // try to read entire file
            var encoding = Encoding.UTF8;
		    try
		    {
		        XmlTextReader x83Reader =
		            new XmlTextReader(inputFileStream);
		        // With no resolver, no external DTDs or entities are fetched while moving to the
		        // content.
		        x83Reader.XmlResolver = null;
		        // Moving to the first content node makes the reader process the XML declaration,
		        // after which Encoding reports the encoding the reader uses.
		        x83Reader.MoveToContent();
		        encoding = x83Reader.Encoding;
		    }
		    catch (Exception ex)
		    {
		        // xml is not valid
		        exception = ex;
		        return result;
		    }

		    try
		    {
		        // The first reader has already buffered from the stream, so the stream is rewound
		        // to read the whole text.
		        inputFileStream.Seek(0, SeekOrigin.Begin);
		        using (StreamReader sr =
		            new StreamReader(inputFileStream, encoding))
		        {
		            result = sr.ReadToEnd();
		            sr.Close();
		            // Trailing NUL characters are removed so they don't reach the XML loader.
		            result = result.TrimEnd('\0');
		        }
		    }
		    catch (Exception ex)
		    {
		        exception = ex;
                return result;
            }

            return result;
	    }

		#region pubic static methods

		/// <summary>
		/// Shortens the path string.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="maxChars"></param>
		/// <returns></returns>
		public static string GetShortPathString(string path, int maxChars)
		{
			// Values under 6 are refused; paths that already fit are returned unchanged.
			if (maxChars < 6)
			{
				throw new ArgumentException("maxChars too low");
			}
			if (path == null)
			{
				throw new ArgumentException("path shall not be null");
			}
			string result = "";
			if (path.Length <= maxChars)
			{
				result = path;
			}
			else
			{
				DirectoryInfo di = new DirectoryInfo(path);
				result += di.Root.Name + "...\\";
				string rest = path.Substring(path.Length - maxChars);
				int backslash = rest.IndexOf("\\") + 1;
				{
					if (backslash == 0)
					{
						result += rest;
					}
					else
					{
						result += rest.Substring(backslash);
					}
				}
			}

			return result;
		}
		#endregion
        /// <summary>
        /// Works out the print visibility flags, applies them to the data context and stores them
        /// in the Temporary cache, which PrintPrepare reads next to build the view-state text.
        /// </summary>
        private void SetPrintElementVisibility(SingleVisibilityCache currentUiVisibilities)
        {
            PrinterSettingsV12 printerSettings = ParserGlobals.Instance.PrinterSettings;

            // first get the current
            // UI element Visibility. they will be set 
            // on entering the 'CreateLVDocument'
            SingleVisibilityCache curUIVisib =
            _visibilityCaches[SingleVisibilityCache.CacheTypeEnum.All];

            // ... and the printer visibility,
            // these will be kept for the end and 
            // set at the end of the 'CreateLVDocument' method 
            SingleVisibilityCache curPrintVisib =
                _visibilityCaches[SingleVisibilityCache.CacheTypeEnum.Temporary];

            // Starts from the All cache's initial flags, so the settings are applied to a fixed
            // baseline and not to flags left by an earlier print.
            DataElementType dataElementType = curUIVisib.InitialDataElementType;
            MarkupElementType markupElementType = curUIVisib.InitialMarkupElementType;
            EditableMarkupElementType editableMarkupElementType = curUIVisib.InitialEditableMarkupElementType;
            ContainsEditableMarkupElementType containsEditableMarkupElementType = curUIVisib.InitialContainsEditableMarkupElementType;

            // Edit state was already handled (since it changes the editable flags of the print visibility
            if (printerSettings.LVPart == 1 && currentUiVisibilities != null)
            {
                // With LVPart 1 and UI flags given, all four flag sets are copied from the UI and
                // the preliminary-remark settings are ignored. QuickPrintCommandHandler passes
                // null, so it always takes the settings branch.
                dataElementType = currentUiVisibilities.DataElementType;
                markupElementType = currentUiVisibilities.MarkupElementType;
                editableMarkupElementType = currentUiVisibilities.EditableMarkupElementType;
                containsEditableMarkupElementType = currentUiVisibilities.ContainsEditableMarkupElementType;
            }
            else
            {
                // Prelim remarks
                if (printerSettings.PreliminaryRemarksBegin)
                {
                    // Preface follows PreliminaryRemarksBegin and Trailer follows
                    // PreliminaryRemarksEnd. Each flag is explicitly added or removed, so the
                    // result does not depend on the baseline.
                    MarkupElement.AddFlag(DataElementType.Preface,
                        ref dataElementType);
                }
                else
                {
                    MarkupElement.RemoveFlag(DataElementType.Preface,
                        ref dataElementType);
                }

                if (printerSettings.PreliminaryRemarksEnd)
                {
                    MarkupElement.AddFlag(DataElementType.Trailer,
                    ref dataElementType);
                }
                else
                {
                    MarkupElement.RemoveFlag(DataElementType.Trailer,
                        ref dataElementType);
                }
            }

            // always modify resulting visibility
            if (printerSettings.SignatureLineEnd)
            {
                MarkupElement.AddFlag(DataElementType.SignatureLine,
                    ref dataElementType);
            }
            else
            {
                MarkupElement.RemoveFlag(DataElementType.SignatureLine,
                    ref dataElementType);
            }

            // set the print visibility
            _myDataHandler.DataContext.SetVisibility(dataElementType, markupElementType, editableMarkupElementType, containsEditableMarkupElementType);
            // Stored in the Temporary cache after being applied, so PrintPrepare reads the same
            // flags for the view-state text.
            curPrintVisib.DataElementType = dataElementType;
            curPrintVisib.MarkupElementType = markupElementType;
            curPrintVisib.EditableMarkupElementType = editableMarkupElementType;
            curPrintVisib.ContainsEditableMarkupElementType = containsEditableMarkupElementType;
        }

        #region DataTemplate Creation
        /// <summary>
		/// Builds the data template that
		/// represents the header of the printed LV
		/// </summary>
		/// <returns></returns>
		private static DataTemplate BuildHeaderResource()
		{
			// The header cells bind through ParentDataContext, so the object bound there must
			// expose that property with the LV names, file names and view-state text.
			string header =
						@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
																			xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" >
			<DataTemplate.Resources>
				<Style TargetType=""{x:Type TextBlock}"">
					<Setter Property=""FontFamily"" Value=""Arial"" />
					<Setter Property=""FontSize"" Value=""10"" />
                    <Setter Property=""Margin"" Value=""0"" />
                    <Setter Property=""MaxWidth"" Value=""500"" />
				</Style>
			</DataTemplate.Resources>
			<Border BorderBrush=""Black"" BorderThickness=""0,0,0,0.5"" Margin=""0,0,0,5"" Padding=""0,0,0,5"">
				<Grid>
					<Grid.ColumnDefinitions>
						<ColumnDefinition Width=""*"" />
						<ColumnDefinition Width=""*"" />
					</Grid.ColumnDefinitions>
					<Grid.RowDefinitions>
						<RowDefinition Height=""*"" />
						<RowDefinition Height=""*"" />
						<RowDefinition Height=""*"" />
						<RowDefinition Height=""*"" />
						<RowDefinition Height=""*"" />
					</Grid.RowDefinitions>

					<StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Left"" Grid.Column=""0"" Grid.Row=""0"">
						<TextBlock>Leistungsverzeichnis</TextBlock>
						<TextBlock Text=""{Binding Path=ParentDataContext.PrintViewStateString}""></TextBlock>
					</StackPanel>

                    <StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Right""
						Grid.Column=""1"" Grid.Row=""0"">
						<TextBlock>AG:</TextBlock>
						<Control MinWidth=""5"" />
						<TextBlock Text=""{Binding ParentDataContext.AGName}"" />
					</StackPanel>

                    <StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Right""
						Grid.Column=""1"" Grid.Row=""0"">
                        <TextBlock Text=""{Binding ParentDataContext.Other}"" />
                    </StackPanel>

                    <StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Right""
						Grid.Column=""0"" Grid.Row=""1"" Grid.ColumnSpan=""2"" >
						<TextBlock>AN:</TextBlock>
						<Control MinWidth=""5"" />
						<TextBlock Text=""{Binding ParentDataContext.ANName}"" />
					</StackPanel>

					<StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Left"" Grid.Column=""0"" Grid.Row=""2"" Grid.ColumnSpan=""2"">
						<TextBlock>Projekt:</TextBlock>
						<Control MinWidth=""5"" />
						<TextBlock Text=""{Binding ParentDataContext.ProjectName}"" />
					</StackPanel>

					<StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Left"" Grid.Column=""0"" Grid.Row=""3"" Grid.ColumnSpan=""2"">
						<TextBlock>LV:</TextBlock>
						<Control MinWidth=""5"" />
						<TextBlock Text=""{Binding ParentDataContext.LVName}"" />
					</StackPanel>

                    <StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Left"" Grid.Column=""0"" Grid.Row=""4"">
                        <TextBlock Text=""{Binding ParentDataContext.DAType}"" />
                    </StackPanel>

                    <StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Right"" Grid.Column=""1"" Grid.Row=""4"">
						<TextBlock Text=""{Binding ParentDataContext.LVFileNames}"" />
					</StackPanel>

				</Grid>
			</Border>
		</DataTemplate>
			";

			// The markup is parsed at run time, so an error in it surfaces here as a
			// XamlParseException and not at compile time.
			DataTemplate template = (DataTemplate) XamlReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(header)));
			return template;
		}

		/// <summary>
		/// Builds the data template that
		/// represents the footer of the printed LV
		/// </summary>
		/// <returns></returns>
		private static DataTemplate BuildFooterResource()
		{
			// The footer binds PrintDate, PageNumber and PageCount directly; these are the
			// property names HeaderFooterDataContext exposes.
			string footer = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                                                                 xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
				<DataTemplate.Resources>
					<Style TargetType=""{x:Type TextBlock}"">
						<Setter Property=""FontFamily"" Value=""Arial"" />
						<Setter Property=""FontSize"" Value=""10"" />
						<Setter Property=""Margin"" Value=""0"" />
					</Style>
				</DataTemplate.Resources>
				<Border BorderBrush=""Black"" BorderThickness=""0,1,0,0"" Margin=""0,5,0,0"" Padding=""0,5,0,0"">
					<Grid>
						<Grid.ColumnDefinitions>
							<ColumnDefinition Width=""*"" />
							<ColumnDefinition Width=""*"" />
						</Grid.ColumnDefinitions>
					
						<StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Left"" Grid.Column=""0"">
							<TextBlock>Druckdatum: </TextBlock>
							<Control MinWidth=""5"" />
							<TextBlock Text=""{Binding PrintDate}"" />
						</StackPanel>

						<StackPanel Orientation=""Horizontal"" HorizontalAlignment=""Right"" Grid.Column=""1"">
							<TextBlock>Seite</TextBlock>
							<Control MinWidth=""5"" />
							<TextBlock Text=""{Binding PageNumber}"" />
							<TextBlock>/</TextBlock>
							<TextBlock Text=""{Binding PageCount}"" />
						</StackPanel>
					</Grid>
				</Border>
			</DataTemplate>
			";

			DataTemplate template = (DataTemplate) XamlReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(footer)));
			return template;
		}

		#endregion

		#region Print Methods
		/// <summary>
		/// Sets up everything the shared LVPrinter needs and then creates the document for
		/// pageRange: header information, print visibility, item-builder width and styles, and
		/// header and footer templates. Several steps depend on their order, as noted below.
		/// currentUiVisibilities may be null.
		/// </summary>
		public void PrintPrepare(PageRange pageRange, SingleVisibilityCache currentUiVisibilities)
	    {
			#region setup LVPrintConfiguration
			LVInformation lvConfig = new LVInformation();
			// DocumentName keeps only the main file name; the combined display name goes only to
			// LVFileNames.
			string documentFileName = Path.GetFileName(_myDataHandler.CurrentMainFile);
			lvConfig.DocumentName = documentFileName;
			if (
				!string.IsNullOrEmpty(
					_myDataHandler.CurrentAdditionalFile))
			{
				// build up the display filenames
				string localFileName =
					Path.GetFileName(
						_myDataHandler.CurrentAdditionalFile);

				// A second file name longer than 49 characters replaces the main name instead of
				// being appended. Example: "main.xml" with "offer.xml" gives "main.xml /
				// offer.xml", while a 50-character second name is shown alone.
				if (localFileName.Length > 49)
				{
					documentFileName = localFileName;
				}
				else
				{
					documentFileName += " / " + localFileName;
				}
			}
			lvConfig.LVFileNames = documentFileName;
			lvConfig.LVName = _myDataHandler.MyGAEB.LVName;
			lvConfig.AGName = _myDataHandler.MyGAEB.AGName;
			lvConfig.ANName = _myDataHandler.MyGAEB.ANName;
			lvConfig.ProjectName = _myDataHandler.MyGAEB.ProjectName;
			lvConfig.Handler = _myDataHandler;


            // print took visibility flags from the xmlPrintElements and
            // print settings
		    SetPrintElementVisibility(currentUiVisibilities);

			// set the print uiViewState text
			lvConfig.SetUIViewState(
				_visibilityCaches[SingleVisibilityCache.CacheTypeEnum.Temporary].DataElementType,
				_visibilityCaches[SingleVisibilityCache.CacheTypeEnum.Temporary].
					ContainsEditableMarkupElementType);
			// SetUIViewState above reads the Temporary cache that SetPrintElementVisibility fills,
			// so those two calls must keep their order. The finished information is then handed to
			// the printer.
			LvPrinter.LVInformation = lvConfig;
			#endregion

			#region setup print rendering
			// Selects the builder the constructor registered under this name.
			LVItemBuilderManager.SetCurrentItemBuilder("PrintItemBuilder");
			LVItemBuilder _myItemBuilder = LVItemBuilderManager.GetItemBuilder("PrintItemBuilder");

			// This measurement must run before PageSizeWithPadding is read below.
			LvPrinter.MeasurePageWidthWithPadding();

			// setup the print layout properties
			// not a specific start number 
			// since it will take the width in the lvPrinter
			// set default dimension
			_myItemBuilder.MinWidth = 400d;
			// Items may be as wide as the padded page, with 400 as the lower bound.
			_myItemBuilder.MaxWidth = LvPrinter.PageSizeWithPadding.Width;
			// add specific resources for print layout
			ResourceDictionary resDict = new ResourceDictionary();
			// The three ExtendedTextBox styles share a 1,0,1,0 margin, no border, size 10 and
			// black text. TextEditBox adds wrapping, and MultiLineTextEditBox adds wrapping and
			// italics.
			Style numberEditBoxStyle = new Style(typeof(ExtendedTextBox));
			numberEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(1d
																				   , 0.0
																				   , 1d
																				   , 0)));
			numberEditBoxStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)));
			numberEditBoxStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 10d));
			numberEditBoxStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Black));
			resDict.Add("NumberEditBox", numberEditBoxStyle);
			Style textEditBoxStyle = new Style(typeof(ExtendedTextBox));
			textEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(1d
																				   , 0.0
																				   , 1d
																				   , 0)));
			textEditBoxStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)));
			textEditBoxStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 10d));
			textEditBoxStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Black));
			textEditBoxStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
			resDict.Add("TextEditBox", textEditBoxStyle);
			Style multiLineTextEditBoxStyle = new Style(typeof(ExtendedTextBox));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(1d
																				   , 0.0
																				   , 1d
																				   , 0)));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 10d));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(TextBlock.FontStyleProperty, FontStyles.Italic));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Black));
			multiLineTextEditBoxStyle.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
			resDict.Add("MultiLineTextEditBox", multiLineTextEditBoxStyle);

			// The new dictionary replaces the builder's Resources as a whole.
			_myItemBuilder.Resources = resDict;
			LvPrinter.HeaderTemplate = BuildHeaderResource();
			LvPrinter.FooterTemplate = BuildFooterResource();
			#endregion

			#region Create Document
			// execute print
			MarkupElementSerializer currentMarkupSerializer = new MarkupElementSerializer(_myDataHandler.DataContext);

			// Document creation comes last, after the visibility, width, styles and templates
			// above have been set on the printer and builder.
			LvPrinter.CreateLVDocument(currentMarkupSerializer, pageRange);

			#endregion
		}
        #endregion

        /// <summary>
        /// Prepares the whole document and writes it as XPS into memory. It then passes the bytes,
        /// the main document name and pdfPrinterName to PdfFilePrinter.PrintXpsToPdf for
        /// outputFilePath. Returns null on success, or "type: message" for any exception. LvPrinter
        /// is closed in both cases, because the catch takes every exception.
        /// </summary>
        public string QuickPrintCommandHandler(
			string outputFilePath,
			string pdfPrinterName)
		{
			string result = null;
			PageRange pageRange = new PageRange(1, 0);
			try
			{
				PrintPrepare(pageRange, null);

				using (MemoryStream xpsStream = new MemoryStream())
				{
					var package = Package.Open(
						xpsStream,
						FileMode.Create);

					var xpsDoc = new XpsDocument(
						package);

					var xpsWriter =
						XpsDocument.CreateXpsDocumentWriter(
							xpsDoc);

					DocumentPaginator paginator =
						LvPrinter.XpsDocument.GetFixedDocumentSequence()
							.DocumentPaginator;

					xpsWriter.Write(paginator);

					// The document and package are closed before ToArray so that the package
					// contents are fully written to the memory stream.
					xpsDoc.Close();
					package.Close();

					PdfFilePrinter.PrintXpsToPdf(
						xpsStream.ToArray(),
						outputFilePath,
						LvPrinter.LVInformation.DocumentName,
						pdfPrinterName);
				}
			}

			catch (Exception ex)
			{
				result = $"{ex.GetType()}: {ex.Message}";
			}

			LvPrinter.Close();
			return result;
		}
	}
}
