/*
 * Loads, reloads, imports into and saves the handler's current GAEB document, which is held in
 * _myGAEB. The handler also tracks the file fields CurrentMainFile, CurrentAdditionalFile, their
 * FileInfo objects and LastLoadedAdditionalFile, plus the flags SaveAsNeeded,
 * SaveDA84FileAsCompound and DataContext.Edited and the global CurrentState. The two load methods
 * first classify the file with FileType and then branch on the type string. Every failure in them,
 * caught exceptions included, adds two fatal errors and one coded tMessage to the returned
 * LoadStatistics instead of throwing. On success they reset Edited, set CurrentState and only then
 * call UpdateDataContext. The compound X84 file that SaveX84ToFile writes, with the current
 * document embedded as GAEBBackup, is what the backup branch of ReloadCurrentMainFile unpacks
 * again.
 */
namespace WinGAEB {
  using System.IO;
  using System;
  using System.ComponentModel;
  using Microsoft.Win32;
  using GaebXmlData;
  using WinGAEB.LoadStatistics;
  using WinGAEB.Import;
  using WinGAEB.Tools;
  using static WinGAEB.Globals;

  public partial class GAEB_XML_Handler : INotifyPropertyChanged {
    #region MemberMethods
    /// <summary>
    /// Rebuilds _myGAEB from the path already held in CurrentMainFile and reports the outcome in
    /// erg, so callers must test erg for fatal errors rather than assume a document is loaded. Some
    /// failure paths clear all file references and others leave them untouched. On success the
    /// state becomes EditingPrices for 83 data and ReadOnlyFileOpen otherwise.
    /// </summary>
    public WinGAEB.LoadStatistics.LoadStatistics ReloadCurrentMainFile() {
      WinGAEB.LoadStatistics.LoadStatistics erg = new WinGAEB.LoadStatistics.LoadStatistics();
      // ex is reused as the out value of FileType, LoadGAEB90LV and LoadFromFile, and each of
      // these calls overwrites it, so every check reads only the call just made.
      Exception ex = null;
      try {
        WinGAEBGlobals.FileLog.LogInfo( "ReloadCurrentMainFile", "begin" );
        // _badFileInformation is filled before any check so that every failure names the file; its
        // version text is narrowed only in the GAEB 2000 and foreign-XML branches.
        _badFileInformation.FileName = CurrentMainFile;
        _badFileInformation.GaebVersion = "unbekanntes Format";
        // A non-null ex means classification itself failed, and the returned type string is then
        // ignored.
        string type = FileType( CurrentMainFile, out ex );
        if( ex != null ) {
          string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]" + GaebXmlData.StringHelper.Message( ex, 3 );
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1170 = new WinGAEB.LoadStatistics.tMessage( "E1170", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1170 );
        } else if( type == FILETYPE_UNKNOWN ) {
          string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Der Dateityp wird nicht unterstützt.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1171 = new WinGAEB.LoadStatistics.tMessage( "E1171", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1171 );
        } else if( type == FILETYPE_GAEB90 ) {
          WinGAEB.Gaeb90Parser parser;
          // The parser and ex come back as out values, and erg is passed through so that parse
          // messages land in the same statistics that this method returns.
          LoadGAEB90LV( CurrentMainFile, out parser, out ex, erg );
          if( ex != null ) {
            string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]" + GaebXmlData.StringHelper.Message( ex, 3 );
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1172 = new WinGAEB.LoadStatistics.tMessage( "E1172", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1172 );
          } else if( parser != null ) {
            if( parser.Baum != null ) {
              // A GAEB 90 reload produces only a main document, so the additional-file references
              // are cleared before the tree is built.
              CurrentAdditionalFile = null;
              LastLoadedAdditionalFile = null;
              CurrentAdditionalFileInfo = null;
              // _myGAEB is replaced here, before the DP() check below, so in the "84" case the
              // built tree stays in _myGAEB while every file reference is set to null. bi supplies
              // the OzMask that is later handed to UpdateDataContext.
              this._myGAEB = tgGAEB.BuildObjectTree( parser.Baum, erg, out GAEBBuildInfo bi );
              // When DP() on the parsed tree returns "84", the load is rejected after the build
              // and the handler is detached from all files.
              if( parser.Baum.DP() == "84" ) {
                string msg = "Interner Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]Dieser Fall ist nicht implementiert.";
                erg.AddFatalError( "Ladefehler" );
                erg.AddFatalError( msg );
                WinGAEB.LoadStatistics.tMessage m1173 = new WinGAEB.LoadStatistics.tMessage( "E1173", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
                erg.MessagesAward.AddError( m1173 );
                CurrentMainFile = null;
                CurrentMainFileInfo = null;
                LastLoadedAdditionalFile = null;
                CurrentAdditionalFile = null;
                CurrentAdditionalFileInfo = null;
              } else if( this._myGAEB == null ) {
                CurrentMainFile = null;
                CurrentMainFileInfo = null;
                CurrentAdditionalFile = null;
                LastLoadedAdditionalFile = null;
                CurrentAdditionalFileInfo = null;
              } else {
                // The main type is always reported as d83 and the additional type as none on this
                // path, whatever DP() returned; the OzMask comes from the build info.
                this.DataContext.Edited = false;
                WinGAEBGlobals.FileLog.LogInfo( "File open success!", CurrentMainFile );
                // Only "83" gives EditingPrices; any other DP() value reaching this point,
                // including null, gives ReadOnlyFileOpen.
                if( parser.Baum.DP() == "83" ) {
                  WinGAEBGlobals.CurrentState = Globals.State.EditingPrices;
                } else {
                  WinGAEBGlobals.CurrentState = Globals.State.ReadOnlyFileOpen;
                }
                UpdateDataContext( erg, CurrentMainFile, InfoClass.FileLoadedType.d83, InfoClass.FileLoadedType.none, InfoClass.GAEBType.GAEB90, bi.OzMask );
                WinGAEBGlobals.FileLog.LogInfo( "UpdateDataContext success!", CurrentMainFile );
              }
            } else {
              // The parser exists but holds no tree, so nothing was built and _myGAEB keeps its
              // previous value.
              string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Keine Exception, aber auch kein GAEB 90 Baum Objekt";
              erg.AddFatalError( "Ladefehler" );
              erg.AddFatalError( msg );
              WinGAEB.LoadStatistics.tMessage m1174 = new WinGAEB.LoadStatistics.tMessage( "E1174", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
              erg.MessagesAward.AddError( m1174 );
            }
          } else {
            // Neither an exception nor a parser came back; the handler state is left as it was.
            string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Keine exception, aber auch kein Parser Objekt.";
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1175 = new WinGAEB.LoadStatistics.tMessage( "E1175", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1175 );
          }
        } else if( type == FILETYPE_GAEB2000 ) {
          // GAEB 2000 is refused, and the version in _badFileInformation is set to the type
          // constant so the bad-file report shows it.
          string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Der Dateityp GAEB 2000 wird nicht unterstützt.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1176 = new WinGAEB.LoadStatistics.tMessage( "E1176", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1176 );
          _badFileInformation.GaebVersion = GAEB_XML_Handler.FILETYPE_GAEB2000;
        } else if( type == FILETYPE_OTHERXML ) {
          // XML that is not GAEB is refused and recorded as an unknown XML format.
          string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Es ist keine GAEB XML Datei.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1177 = new WinGAEB.LoadStatistics.tMessage( "E1177", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1177 );
          _badFileInformation.GaebVersion = "unbekanntes XML Format";
        } else if( type == FILETYPE_GAEBCSV ) {
          // A CSV file cannot be the main document; the message tells the user to load it as an
          // offer instead.
          string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Bitte laden Sie diese Datei als Angebot dazu.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1178 = new WinGAEB.LoadStatistics.tMessage( "E1178", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1178 );
        } else {
          // Every type string not matched above reaches this point and is loaded as GAEB XML. The
          // out parameter writes straight into _myGAEB, so the previous document is replaced by
          // whatever LoadFromFile assigns, even when it also reports an exception.
          tgGAEB.LoadFromFile( CurrentMainFile, out this._myGAEB, out ex, erg );
          if( ex != null ) {
            string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]" + GaebXmlData.StringHelper.Message( ex, 3 );
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1179 = new WinGAEB.LoadStatistics.tMessage( "E1179", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1179 );
          } else if( this._myGAEB != null ) {
            // These values are the defaults for a plain X83 file with no additional file; the
            // compound branch below overrides them.
            CurrentAdditionalFile = null;
            LastLoadedAdditionalFile = null;
            CurrentAdditionalFileInfo = null;
            SaveDA84FileAsCompound = true;
            SaveAsNeeded = true;
            // A non-null GAEBBackup marks a compound file: the loaded object is the outer document
            // and its backup holds the award data. When the backup has Award.BoQ, the backup
            // becomes _myGAEB and the same path is recorded as the additional file. SaveAsNeeded
            // is then false, because this one file already holds both parts.
            if( this._myGAEB.GAEBBackup != null ) {
              if( this._myGAEB.GAEBBackup.Award != null && this._myGAEB.GAEBBackup.Award.BoQ != null ) {
                // The cast to tgGAEB needs the backup's runtime type to be tgGAEB or derived from
                // it; otherwise an InvalidCastException is thrown and caught by the general
                // handler as E1184.
                tgGAEB secondGAEB = this._myGAEB;
                this._myGAEB = null;
                this._myGAEB = ( tgGAEB ) secondGAEB.GAEBBackup;
                CurrentAdditionalFile = CurrentMainFile;
                LastLoadedAdditionalFile = CurrentMainFile;
                CurrentAdditionalFileInfo = new FileInfo( CurrentMainFile );
                SaveDA84FileAsCompound = true;
                SaveAsNeeded = false;
              } else {
                // A compound file without an award BoQ is rejected. The references are cleared and
                // the early return skips the success steps below.
                string msg = "Interner Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]Dieser Fall ist nicht implementiert.";
                erg.AddFatalError( "Ladefehler" );
                erg.AddFatalError( msg );
                WinGAEB.LoadStatistics.tMessage m1180 = new WinGAEB.LoadStatistics.tMessage( "E1180", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
                erg.MessagesAward.AddError( m1180 );
                CurrentMainFile = null;
                CurrentMainFileInfo = null;
                CurrentAdditionalFile = null;
                LastLoadedAdditionalFile = null;
                CurrentAdditionalFileInfo = null;
                return erg;
              }
            } else if( this._myGAEB.IsDA84() == true ) {
              // A plain file marked as DA84 is rejected with the same cleanup and an early return.
              string msg = "Interner Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Die Datei ist als X84 gekennzeichent war aber als X83 geladen.[nl]Dieser Fall ist nicht implementiert.";
              erg.AddFatalError( "Ladefehler" );
              erg.AddFatalError( msg );
              WinGAEB.LoadStatistics.tMessage m1181 = new WinGAEB.LoadStatistics.tMessage( "E1181", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
              erg.MessagesAward.AddError( m1181 );
              CurrentMainFile = null;
              CurrentMainFileInfo = null;
              CurrentAdditionalFile = null;
              LastLoadedAdditionalFile = null;
              CurrentAdditionalFileInfo = null;
              return erg;
            }
            // Reached after every non-null load in this branch, except the two error branches
            // above, which clear the file references and return.
            DataContext.Edited = false;

            WinGAEBGlobals.FileLog.LogInfo( "File open success!", CurrentMainFile );
            // After an unpacked compound load, this tests the backup document that now sits in
            // _myGAEB, not the outer file.
            if( this._myGAEB.IsDA83() == true ) {
              WinGAEBGlobals.CurrentState = Globals.State.EditingPrices;
            } else {
              WinGAEBGlobals.CurrentState = Globals.State.ReadOnlyFileOpen;
            }
            // The additional type is x84 only when the compound branch set CurrentAdditionalFile.
            // For example, reloading a compound file reports (x83, x84), while a plain X83 file
            // reports (x83, none).
            UpdateDataContext(
                                        erg,
                                        CurrentMainFile,
                                        InfoClass.FileLoadedType.x83,
                                        CurrentAdditionalFile == null ? InfoClass.FileLoadedType.none : InfoClass.FileLoadedType.x84,
                                        InfoClass.GAEBType.GAEBXML,
                                        null );
            WinGAEBGlobals.FileLog.LogInfo( "UpdateDataContext success!", CurrentMainFile );
          } else {
            // LoadFromFile gave neither data nor an exception, and _myGAEB now holds that null.
            string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]Keine GAEB Daten gelesen.";
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1182 = new WinGAEB.LoadStatistics.tMessage( "E1182", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1182 );
          }
        }
      } catch( UnauthorizedAccessException unAccEx ) {
        // An UnauthorizedAccessException gets its own code, E1183, and any other exception E1184.
        // Fields that were changed before the throw keep their new values.
        string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]" + GaebXmlData.StringHelper.Message( unAccEx, 3 );
        erg.AddFatalError( "Ladefehler" );
        erg.AddFatalError( msg );
        WinGAEB.LoadStatistics.tMessage m1183 = new WinGAEB.LoadStatistics.tMessage( "E1183", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
        erg.MessagesAward.AddError( m1183 );
      } catch( Exception e ) {
        string msg = "Fehler beim erneuten Öffnen der Datei \"" + CurrentMainFile + "\"[nl]" + GaebXmlData.StringHelper.Message( e, 3 );
        erg.AddFatalError( "Ladefehler" );
        erg.AddFatalError( msg );
        WinGAEB.LoadStatistics.tMessage m1184 = new WinGAEB.LoadStatistics.tMessage( "E1184", "GAEB_XML_Handler", "GAEB_XML_Handler", "ReloadCurrentMainFile()", "Error", "Ladefehler", msg, null );
        erg.MessagesAward.AddError( m1184 );
      }
      return erg;
    }

    /// <summary>
    /// Öffnet eine Datei im GAEB XML Format.
    /// Es wird nur das Format 86 akzeptiert, sofern die Datei nicht als Abrechnung gekennzeichnet ist.
    /// </summary>
    /// <param name="filePath">Pfad zur Datei.</param>
    /// <returns>Info über den Verlauf des Öffnens.</returns>
    public WinGAEB.LoadStatistics.LoadStatistics OpenDA86File( string filePath ) {
      // The result object collects all errors; this method never throws out, since every exception
      // inside the try is caught.
      WinGAEB.LoadStatistics.LoadStatistics erg = new WinGAEB.LoadStatistics.LoadStatistics();
      // This is set outside the try, so the bad-file report names the path even when FileType
      // throws.
      _badFileInformation.FileName = filePath;
      _badFileInformation.GaebVersion = "unbekanntes Format";
      try {
        WinGAEBGlobals.FileLog.LogInfo( "OpenDA86File Open file", filePath );
        Exception ex;
        // The same classification as in ReloadCurrentMainFile, but this method accepts only GAEB
        // XML phase 86.
        string type = FileType( filePath, out ex );
        if( ex != null ) {
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" + GaebXmlData.StringHelper.Message( ex, 3 );
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1056 = new WinGAEB.LoadStatistics.tMessage( "E1056", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1056 );
        } else if( type == FILETYPE_UNKNOWN ) {
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Der Dateityp wird nicht unterstützt.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1057 = new WinGAEB.LoadStatistics.tMessage( "E1057", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1057 );
        } else if( type == FILETYPE_GAEB90 ) {
          // Unlike a reload, GAEB 90 input is refused here in every case.
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]GAEB 90 Dateien können an diese Stelle nicht verarbeitet werden.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1058 = new WinGAEB.LoadStatistics.tMessage( "E1058", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1058 );
        } else if( type == FILETYPE_GAEB2000 ) {
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Der Dateityp GAEB 2000 wird nicht unterstützt.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1059 = new WinGAEB.LoadStatistics.tMessage( "E1059", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1059 );
          _badFileInformation.GaebVersion = GAEB_XML_Handler.FILETYPE_GAEB2000;
        } else if( type == FILETYPE_OTHERXML || type == FILETYPE_SAPXML ) {
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Es ist keine GAEB XML Datei.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1060 = new WinGAEB.LoadStatistics.tMessage( "E1060", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1060 );
        } else if( type == FILETYPE_GAEBCSV ) {
          string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Bitte laden Sie diese Datei als Angebot dazu.";
          erg.AddFatalError( "Ladefehler" );
          erg.AddFatalError( msg );
          WinGAEB.LoadStatistics.tMessage m1061 = new WinGAEB.LoadStatistics.tMessage( "E1061", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
          erg.MessagesAward.AddError( m1061 );
        } else {
          // The load writes into a local, so the previously open document is replaced only
          // after the checks below accept the file. The rejection paths leave CurrentMainFile
          // unchanged.
          tgGAEB loadedGAEB;
          // ex is overwritten by this call, so the check below sees only the load's own exception.
          tgGAEB.LoadFromFile( filePath, out loadedGAEB, out ex, erg );
          if( ex != null ) {
            string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" + GaebXmlData.StringHelper.Message( ex, 3 );
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1062 = new WinGAEB.LoadStatistics.tMessage( "E1062", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1062 );
          } else if( loadedGAEB != null ) {
            // Both conditions must hold for the file to be accepted. For example, a DA86 file with
            // the bill marker is refused with E1063, and a file that is not DA86 is refused with
            // E1064; in both cases the old document stays open.
            if( loadedGAEB.IsDA86() == true ) {
              if( !loadedGAEB.ContainsX86BillMarker() ) {
                // The commit happens only here: the document and main-file fields are switched
                // together and the additional file is dropped. LastLoadedAdditionalFile is not
                // touched.
                this._myGAEB = loadedGAEB;
                CurrentMainFile = filePath;
                CurrentMainFileInfo = new FileInfo( filePath );
                CurrentAdditionalFile = null;
                CurrentAdditionalFileInfo = null;
                SaveAsNeeded = true;
                // BackupQty runs on the accepted document before UpdateDataContext exposes it.
                this._myGAEB.BackupQty();

                this.DataContext.Edited = false;
                WinGAEBGlobals.FileLog.LogInfo( "File open success!", filePath );
                // Phase 86 opens for quantity editing, and both the main and additional types are
                // reported as x86 and none.
                WinGAEBGlobals.CurrentState = Globals.State.EditingQuantities;
                UpdateDataContext(
                  erg,
                  filePath,
                  InfoClass.FileLoadedType.x86,
                  InfoClass.FileLoadedType.none,
                  InfoClass.GAEBType.GAEBXML,
                  null );
                WinGAEBGlobals.FileLog.LogInfo( "UpdateDataContext success!", filePath );
              } else {
                string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Die Datei ist nicht Abrechnung gekennzeichnet.[nl]Sie kann an dieser Stelle nicht verarbeitet werden.";
                erg.AddFatalError( "Ladefehler" );
                erg.AddFatalError( msg );
                WinGAEB.LoadStatistics.tMessage m1063 = new WinGAEB.LoadStatistics.tMessage( "E1063", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
                erg.MessagesAward.AddError( m1063 );
              }
            } else {
              string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Die Datei ist nicht als Auftrag gekennzeichnet.";
              erg.AddFatalError( "Ladefehler" );
              erg.AddFatalError( msg );
              WinGAEB.LoadStatistics.tMessage m1064 = new WinGAEB.LoadStatistics.tMessage( "E1064", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
              erg.MessagesAward.AddError( m1064 );
            }
          } else {
            // LoadFromFile returned null without an exception; nothing is committed.
            string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]Keine GAEB Daten gelesen.";
            erg.AddFatalError( "Ladefehler" );
            erg.AddFatalError( msg );
            WinGAEB.LoadStatistics.tMessage m1065 = new WinGAEB.LoadStatistics.tMessage( "E1065", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
            erg.MessagesAward.AddError( m1065 );
          }
        }
      } catch( UnauthorizedAccessException unAccEx ) {
        // Exceptions are turned into E1066 or E1067, and any fields that were already committed
        // stay committed.
        string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" + GaebXmlData.StringHelper.Message( unAccEx, 3 );
        erg.AddFatalError( "Ladefehler" );
        erg.AddFatalError( msg );
        WinGAEB.LoadStatistics.tMessage m1066 = new WinGAEB.LoadStatistics.tMessage( "E1066", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
        erg.MessagesAward.AddError( m1066 );
      } catch( Exception e ) {
        string msg = "Fehler beim Öffnen der Datei \"" + filePath + "\"[nl]" + GaebXmlData.StringHelper.Message( e, 3 );
        erg.AddFatalError( "Ladefehler" );
        erg.AddFatalError( msg );
        WinGAEB.LoadStatistics.tMessage m1067 = new WinGAEB.LoadStatistics.tMessage( "E1067", "GAEB_XML_Handler", "GAEB_XML_Handler", "OpenDA86File()", "Error", "Ladefehler", msg, null );
        erg.MessagesAward.AddError( m1067 );
      }
      return erg;
    }

    #region ApplyGaeb90
    /// <summary>
    /// Merges offer data from a GAEB 90 import into the open document and reports the result in a
    /// new LoadStatistics. When the data is non-empty, _myGAEB must be set, since it is
    /// dereferenced here outside any try block.
    /// </summary>
    public WinGAEB.LoadStatistics.LoadStatistics ApplyGaeb90Import(
            WinGAEB.Import.DA90ImportData da90ImportData, string lastFileLoaded ) {
      WinGAEB.LoadStatistics.LoadStatistics erg = new WinGAEB.LoadStatistics.LoadStatistics();
      // A null or empty name falls back to the current main file, which is then used in
      // UpdateDataContext or in the error report.
      if( lastFileLoaded == null || lastFileLoaded.Length == 0 ) {
        lastFileLoaded = CurrentMainFile;
      }

      // Null data and zero entries are both treated as "no data". Otherwise ApplyDA90Import writes
      // its messages into erg, and the context is refreshed only when it added no fatal error.
      if( da90ImportData != null && da90ImportData.Count > 0 ) {
        this._myGAEB.ApplyDA90Import( da90ImportData, erg );
        if( !erg.HasFatalErrors() ) {
          // The main type and the format are taken from the document, and the additional type is
          // fixed to d84. Edited is set to true because the merge changed the document since it
          // was last saved.
          UpdateDataContext( erg, lastFileLoaded, this._myGAEB.MainFileType, InfoClass.FileLoadedType.d84, this._myGAEB.GaebFormatType, null );
          this.DataContext.Edited = true;
        }
      } else {
        string msg = "Schwerer Fehler beim dazu Laden des Angebotes: Keine Daten vorhanden.";
        // This error concerns the offer side, so it goes to MessagesQuote rather than
        // MessagesAward, and it is added with the OnTop variants.
        erg.AddFatalErrorOnTop( msg );
        erg.AddFatalErrorOnTop( "Importfehler" );
        WinGAEB.LoadStatistics.tMessage m1068 = new WinGAEB.LoadStatistics.tMessage( "E1068", "GAEB_XML_Handler", "GAEB_XML_Handler", "ApplyGaeb90Import()", "Error", "Importfehler", msg, null );
        erg.MessagesQuote.AddErrorOnTop( m1068 );
        // A FileInfo constructor never returns null, so Name is used, for example "dir\offer.d84"
        // gives "offer.d84". A null or empty path makes the constructor throw, and nothing here
        // catches that.
        FileInfo fi90 = new FileInfo( lastFileLoaded );
        erg.GaebData.FileInformationQuote.FileName = fi90 != null ? fi90.Name : lastFileLoaded;
      }

      return erg;
    }
    #endregion ApplyGaeb90

    /// <summary>
    /// Speichert eine bereits zugewiesene X83 Datei unter dem path/filename von filePath.
    /// <br></br>force83 == true. =&gt; das Dokument wird auf X83 konvertiert bevor gespeichert wird.
    /// </summary>
    /// <param name="filePath">Pfad zur Datei die geschrieben werden soll.</param>
    /// <returns>false bei Fehlern.</returns>
    public bool SaveX83ToFile( string filePath, bool force83 = true ) {
      // ret becomes true only in the success branch; a catch returns it as it stood at the throw.
      bool ret = false;
      try {
        WinGAEBGlobals.FileLog.LogInfo( "SaveX83ToFile", filePath );
        // This call and ReSaveLotNoCTRTotalsPredQty after SaveToFile bracket the write, so a
        // maintainer moving the save must keep the pair around it.
        this._myGAEB.SaveLotNoCTRTotalsPredQty();
        // Forcing converts a non-83 document into 83 and replaces GAEBInfo with GetOwnInfo.
        // GetOwnInfo gets true only when the existing info's Version is Item32; a null GAEBInfo
        // gives false.
        if( force83 == true ) {
          if( this._myGAEB.IsDA83() == false ) {
            this._myGAEB.MakeDA83();
            this._myGAEB.GAEBInfo = tgGAEBInfo.GetOwnInfo( this._myGAEB.GAEBInfo != null ? this._myGAEB.GAEBInfo.Version == tgGAEBInfoVersion.Item32 : false );
          }
        }
        // The second argument is false here and true in SaveX84ToFile. Failures come back through
        // the _saveException field, which keeps its value after this method returns.
        this._myGAEB.SaveToFile( filePath, false, out this._saveException );
        this._myGAEB.ReSaveLotNoCTRTotalsPredQty();
        if( this._saveException != null ) {
          WinGAEBGlobals.FileLog.LogException(
                                              WinGAEB.Tools.LogLevel.Error,
                                              "SaveX83ToFile",
                                              this._saveException );
          ret = false;
        } else {
          ret = true;
          WinGAEBGlobals.FileLog.LogInfo( "File save success!", filePath );
          // Only a forced save rebinds the handler to the new path and drops the additional file.
          // A non-forced save writes the file but leaves CurrentMainFile unchanged.
          if( force83 == true ) {
            CurrentMainFile = filePath;
            CurrentMainFileInfo = new FileInfo( filePath );
            CurrentAdditionalFile = null;
            CurrentAdditionalFileInfo = null;
            SaveDA84FileAsCompound = true;
            SaveAsNeeded = true;
          }
        }
      } catch( UnauthorizedAccessException ) {
        // The access error is logged without the exception detail.
        WinGAEBGlobals.FileLog.Log( WinGAEB.Tools.LogLevel.Error, "Saving file", "Unable to access." );
        return ret;
      } catch( Exception e ) {
        WinGAEBGlobals.FileLog.LogException( WinGAEB.Tools.LogLevel.Error, "Saving file", e );
      }
      return ret;
    }

    /// <summary>
    /// Speichert die aktullen Massen in einer X84 Datei unter dem path/filename von filePath.
    /// </summary>
    /// <param name="filePath">Pfad zur Datei die erstellt werden soll.</param>
    /// <param name="bWriteFile">Wenn true. wird das Dokument in eine Datei auf der Festplatte abgelegt.</param>
    /// <returns>false bei Fehlern.</returns>
    public bool SaveX84ToFile( string filePath, bool bSaveCompoundfile, bool bWriteFile = true ) {
      bool ret = false;
      try {
        WinGAEBGlobals.FileLog.LogInfo( "SaveX84ToFile", filePath );
        WinGAEB.LoadStatistics.LoadStatistics st = new WinGAEB.LoadStatistics.LoadStatistics();
        tgGAEB x84_gaeb = this._myGAEB.GetX84( false, st );
        if( bSaveCompoundfile ) {
          // The document itself, cast to tgGAEB_x83_backup, becomes the backup; a failed cast is
          // caught by the general handler, and the method returns false.
          x84_gaeb.GAEBBackup = ( tgGAEB_x83_backup ) this._myGAEB;
        } else {
          x84_gaeb.GAEBBackup = null;
        }
        // Cleanup runs after the backup is attached and before the write.
        x84_gaeb.CleanX84BeforeSave();
        // When bWriteFile is false no file is written, and the branch below is decided by whatever
        // _saveException holds at that moment.
        if( bWriteFile ) {
          x84_gaeb.SaveToFile( filePath, true, out this._saveException );
        }
        // On failure the additional-file references are cleared and SaveAsNeeded stays true. On
        // success filePath becomes the additional file, Edited is cleared and SaveAsNeeded becomes
        // false. SaveDA84FileAsCompound records the chosen mode in both cases.
        if( this._saveException != null ) {
          WinGAEBGlobals.FileLog.LogException( WinGAEB.Tools.LogLevel.Error, "SaveX84ToFile", this._saveException );
          CurrentAdditionalFile = null;
          CurrentAdditionalFileInfo = null;
          SaveDA84FileAsCompound = bSaveCompoundfile;
          SaveAsNeeded = true;
          ret = false;
        } else {
          CurrentAdditionalFile = filePath;
          CurrentAdditionalFileInfo = new FileInfo( filePath );
          SaveDA84FileAsCompound = bSaveCompoundfile;
          this.DataContext.Edited = false;
          SaveAsNeeded = false;
          ret = true;
          WinGAEBGlobals.FileLog.LogInfo( "File save success!", filePath );
        }
      } catch( UnauthorizedAccessException ) {
        // As in SaveX83ToFile, an access error is logged without detail and ret is returned as it
        // stood.
        WinGAEBGlobals.FileLog.Log( WinGAEB.Tools.LogLevel.Error, "Saving file", "Unable to access." );
        return ret;
      } catch( Exception e ) {
        WinGAEBGlobals.FileLog.LogException( WinGAEB.Tools.LogLevel.Error, "Saving file", e );
      }
      return ret;
    }
    #endregion MemberMethods

  } // class
} // namespace
