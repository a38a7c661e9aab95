using System.IO;
using System.Text.RegularExpressions;
using SimulinkWebVisu.ModelElements;
using System.Collections.Generic;
using System;

namespace SimulinkWebVisu.Modules.ModelAnalyzer
{
    /// <summary>
    /// Reads a .mdl text file and builds the Model with its system tree down to a given depth.
    /// </summary>
    public class ModelAnalyzer
    {
        // Public Properties
        public Errorcode StatusOfAnalyze { get; set; }

        // Private Properties
        private Model _model { get; set; }
        private StreamReader _mdlReader { get; set; }

        public ModelAnalyzer() { }

        //This is the only thing which is shown to the user.
        //The user only get the model and the Errorcode
        public Model analyzeModel(string FilePath , int ModelDepth = 0)
        {
            // The && chain short-circuits, so each step only runs after the previous one reported
            // NoError.
            if ((checkFilePath(FilePath) == Errorcode.NoError) &&
                (loadFile(FilePath) == Errorcode.NoError) &&
                (findModelName() == Errorcode.NoError) &&
                (findSystems(ModelDepth) == Errorcode.NoError))
            {
                _mdlReader.Close();
                return _model;
            }
            else
            {
                _mdlReader?.Close();
                // Every failing step sets StatusOfAnalyze before returning, so this branch is the
                // one normally taken on failure; both branches return an empty Model.
                if (StatusOfAnalyze != Errorcode.NoError)
                {
                    sendErrorCode(StatusOfAnalyze);
                    _model = new Model();
                    return _model;
                }
                else
                {
                    return new Model();
                }
            }

        }


        /* private methodes */

        // check file if correct file + path is sended
        private Errorcode checkFilePath(string FilePath)
        {
            if (!File.Exists(FilePath))
            {
                StatusOfAnalyze = Errorcode.FileNotExists;
                return StatusOfAnalyze;
            }
            else if (!Path.GetExtension(FilePath).Equals(".mdl"))
            {
                StatusOfAnalyze = Errorcode.FileWrongType;
                return StatusOfAnalyze;
            }
            else
            {
                StatusOfAnalyze = Errorcode.NoError;
                return StatusOfAnalyze;
            }
        }


        // Load StreamReader
        private Errorcode loadFile(string FilePath)
        {

            // The reader stays open until analyzeModel returns; each step below seeks back to the
            // start before reading.
            _mdlReader = new StreamReader(FilePath);
            _model = new Model();
            StatusOfAnalyze = Errorcode.NoError;
            return StatusOfAnalyze;
        }


        // Find Model Name and write it to the buffer
        private Errorcode findModelName()
        {

            _mdlReader.BaseStream.Seek(0, SeekOrigin.Begin);

            // Expects the model header as three consecutive lines: "Model", a line with the quoted
            // Name, then a "Version" line; only the first match is used.
            Regex modelHeaderRegex = new Regex(@"Model.*[\n].*Name.*[""].*[""].*[\n].*Version.*");
            Regex quotedStringRegex = new Regex(@"([""])[^""]*\1");

            MatchCollection matches = modelHeaderRegex.Matches(_mdlReader.ReadToEnd());
            string caption;
            if (matches.Count > 0)
            {
                caption = quotedStringRegex.Match(matches[0].Value).Value;
                // Strips the surrounding quotes, e.g. "\"Plant\"" becomes "Plant".
                _model.ModelName = caption.Substring(1, caption.Length - 2);
                _mdlReader.BaseStream.Seek(0, SeekOrigin.Begin);
                StatusOfAnalyze = Errorcode.NoError;
                return StatusOfAnalyze;
            }

            StatusOfAnalyze = Errorcode.NoNameInModel;
            return StatusOfAnalyze;
        }


        // Find the different systems defined in the mdl file
        private Errorcode findSystems(int ModelDepth)
        {

            bool startofsource = false;
            string data = "";
            List<string> System = new List<string>();

            _mdlReader.BaseStream.Seek(0, SeekOrigin.Begin);

            // find start of source line
            while ((!_mdlReader.EndOfStream) && (!startofsource))
            {
                data = _mdlReader.ReadLine();
                // The first line containing "System {" starts the root system; everything from
                // there to the end of the file is handed to SystemElement.
                startofsource = Regex.IsMatch(data, "System {");
            }


            // make System to element 
            if (startofsource)
            {
                System.Add(data);

                while (!_mdlReader.EndOfStream)
                {
                    System.Add(_mdlReader.ReadLine());
                }

                // The root system gets SID 0; subsystems carry the SID of their block.
                _model.SystemElement = new SystemElement(System, ModelDepth, 0);

            }
            else
            {
                // Without a "System {" line there is no root system to build.
                StatusOfAnalyze = Errorcode.NoSystemsInModel;
            }


            return StatusOfAnalyze;
        }

        // This function is only to send an Error code in the
        // console application (would be move to the GUI part)
        private void sendErrorCode(Errorcode error)
        {
            Console.WriteLine("Error detected! in :" + this.ToString());
            Console.WriteLine("Errorcode:" + error.ToString());
        }

    }
}
