/*
 * Fills the index.html template through text placeholder replacement. The template is read into
 * _Template, then each step replaces one placeholder: input-variable comments, model name, and
 * subsystem navigation links. Finally the result is written to the target path. Each step runs
 * only if the previous one returned NoError. File errors surface as exceptions, not as Errorcode
 * values.
 */
using SimulinkWebVisu.ModelElements;
using System.IO;

namespace SimulinkWebVisu.Modules.Editor
{
    public class HtmlEditor
    {
        /// <summary>
        /// Collects link markup across the recursive setModelHyperlinks calls until
        /// writeModelHyperlinks inserts it.
        /// </summary>
        private string HyperlinkToModel = "";

        // Private Properties
        private SystemElement _system { get; set; }
        private Model _mainModel { get; set; }
        private string _pathToTemplate { get; set; }
        private string _pathToTarget { get; set; }
        private string _Template { get; set; }

        public Errorcode editFile(string PathToTarget, string PathToTemplate, Model MainModel, SystemElement System, int Depth)
        {
            Errorcode _errorsStatus = Errorcode.NoError;


            _pathToTemplate = PathToTemplate;
            _pathToTarget = PathToTarget;
            HyperlinkToModel = "";

            _system = System;
            _mainModel = MainModel;

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = loadFile();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                // Works from _mainModel's root system, not from the System argument.
                _errorsStatus = setAwpWriteCommands();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = setModelName();
            }
            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = setModelHyperlinks(Depth, _system);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = writeModelHyperlinks();
            }


            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = createFile();
            }

            return _errorsStatus;
        }

        private Errorcode setModelName()
        {
            // Spaces become underscores, so "Plant A" is inserted as Plant_A.
            _Template = _Template.Replace("#WRITE_MODEL_NAME_HERE#", _mainModel.ModelName.Replace(' ', '_'));
            return Errorcode.NoError;
        }

        /// <summary>
        /// Appends one navigation entry per subsystem, depth-first, down to Depth levels; editFile
        /// clears the field first, so each page gets only its own links.
        /// </summary>
        private Errorcode setModelHyperlinks(int Depth, SystemElement RefSystem)
        {
            if (Depth > 0)
            {
                foreach (var Subsystem in RefSystem.SubSystemElement)
                {
                    // Each link points the "model-svg" element at the subsystem's page and sets
                    // "BlockTitle" to its name. For example, model "Plant A" with subsystem SID 5
                    // loads ./Plant_A_5_new.svg.
                    HyperlinkToModel +=     "<tr><td height=\"24\" colspan=\"2\"></td></tr>\n" +
                                            "<tr class=\"MainMenu_Navigation_Level1\">\n"+
                                            "<td class=\"MainMenu_Navigation_arrow_Level1\">\n"+
                                            "<img src=\"../Images/NaviPfeilgrau.gif\" alt=\"\" border=\"0\"></td>\n"+
                                            "<td class=\"MainMenu_Navigation_Level1\">\n"+
                                            $"<a class=\"MainMenu_Navigation_Text_Level1\" href=\"#\" onclick=\"document.getElementById('model-svg').setAttribute('data', './{_mainModel.ModelName.Replace(' ','_')}_{Subsystem.SID}_new.svg');document.getElementById('BlockTitle').innerHTML='{Subsystem.SystemName}';\">{Subsystem.SystemName}</a>\n"+
                                            "</td></tr>\n\n";


                    // A subsystem's own child links are appended right after its entry, giving a
                    // depth-first menu order.
                    if (Depth - 1 > 0)
                    {
                        setModelHyperlinks(Depth - 1, Subsystem);
                    }
                        
                    
                }
            }
            
            return Errorcode.NoError;
        }

        private Errorcode writeModelHyperlinks()
        {
            // Replace swaps every occurrence of the placeholder, and an empty string is inserted
            // when there are no subsystems.
            _Template = _Template.Replace("#SUBMODEL_HERE#", HyperlinkToModel);
            
            return Errorcode.NoError;
        }


        private Errorcode setAwpWriteCommands()
        {
            string AwpWriteCommands = "";
            

            foreach (var blockElement in _mainModel.SystemElement.BlockElements)
            {
                if (blockElement.Type.Equals(BlockType.Inport))
                {
                    // Only Inport blocks of the root system are listed, and their names are kept
                    // as written. For example, model "M" with inport "u" gives <!--
                    // AWP_In_Variable Name='"MOneStep_DB".u'-->.
                    AwpWriteCommands +=
                        $"<!-- AWP_In_Variable Name='\"{_mainModel.ModelName + "OneStep_DB"}\".{ blockElement.Name}'-->\n";
                }
            }

            _Template = _Template.Replace("#WRITE_AWP_COMMANDS_HERE#", AwpWriteCommands);
            return Errorcode.NoError;
        }

        private Errorcode loadFile()
        {
            // The whole template is held as one string, which the later steps edit in place.
            _Template = File.ReadAllText(_pathToTemplate);

            return Errorcode.NoError;
        }
        private Errorcode createFile()
        {
            File.WriteAllText(_pathToTarget, _Template);

            return Errorcode.NoError;
        }
    }
}
