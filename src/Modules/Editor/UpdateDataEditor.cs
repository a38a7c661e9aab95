/*
 * Writes update.dat as a single line with one entry per Inport or Outport block of the given
 * system, in block order. For example, model "M" with blocks In1 and "Out 1" gives
 * :="MOneStep_DB".In1: :="MOneStep_DB".Out_1: . This is the same order the generated script uses
 * to index results.
 */
using SimulinkWebVisu.ModelElements;
using System;
using System.IO;
using System.Text;

namespace SimulinkWebVisu.Modules.Editor
{
    public class UpdateDataEditor
    {
        // Private Properties
        private StreamWriter _UpdateDataWriter { get; set; }
        private SystemElement _system { get; set; }
        private string _pathToTarget { get; set; }
        private string _ModelName;

        private Errorcode addData()
        {

            string data = "";

            foreach (var blockElement in _system.BlockElements)
            {
                string uniqueName = blockElement.Name.Replace(' ', '_');
                if (blockElement.Type.Equals(BlockType.Inport))
                {
                    // Inports and Outports produce entries of the same form, with spaces in names
                    // replaced by underscores.
                    data += $":=\"{_ModelName + "OneStep_DB"}\".{uniqueName}: ";
                }

                if (blockElement.Type.Equals(BlockType.Outport))
                {
                    data += $":=\"{_ModelName + "OneStep_DB"}\".{uniqueName}: ";
                }
            }

            _UpdateDataWriter.Write(data);

            return Errorcode.NoError;
        }







        private Errorcode loadFile()
        {
            _UpdateDataWriter = new StreamWriter(_pathToTarget, false, Encoding.UTF8);
            return Errorcode.NoError;
        }

        private Errorcode createFile()
        {
            // Closing flushes the buffered text, so the file is complete only after this step.
            _UpdateDataWriter.Close();
            return Errorcode.NoError;
        }




        public Errorcode editFile(string PathToTarget, SystemElement  System, string ModelName)
        {
            Errorcode _errorsStatus = Errorcode.NoError;
            

            _pathToTarget = PathToTarget;

            _system = System;
            _ModelName = ModelName;  

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = loadFile();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = addData();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = createFile();
            }

            return _errorsStatus;
        }
    }
}
