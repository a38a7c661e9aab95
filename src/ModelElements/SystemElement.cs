/*
 * Splits a system's raw lines into its top-level blocks by brace depth and builds a BlockElement
 * from each. It then builds a child SystemElement for every Subsystem block while nesting levels
 * remain, so one constructor call builds the whole tree of the requested depth.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SimulinkWebVisu.ModelElements
{
    public class SystemElement
    {
        // Public properties
        public string SystemName { get; set; }
        public int SID { get; set; }
        public List<BlockElement> BlockElements { get; set; }
        public List<SystemElement> SubSystemElement { get; set; }

        // private properties
        private List<string> RawSystem;

        /// <summary>
        /// createSubSystems is the number of nested levels still to build, and each child gets one
        /// less, so 0 builds only this system's blocks. _SID is the SID of the block that contains
        /// this system, and the analyzer passes 0 for the root.
        /// </summary>
        public SystemElement(List<string> _RawSystem, int createSubSystems, int _SID) {

            List<List<string>> unformattedBlockElements = new List<List<string>>();
            int _helpOpen = 0;
            bool _helpBlock = false;

            RawSystem = _RawSystem;
            SID = _SID;
            SystemName="";
            BlockElements = new List<BlockElement>();
            SubSystemElement = new List<SystemElement>();
            
            foreach (var currentLine in RawSystem) {
                // The system name comes from the first line in the raw lines that has "Name"
                // followed by a quoted string.
                if (SystemName.Equals("")&& Regex.IsMatch(currentLine, "Name.*[\"].*[\"]")) {
                    MatchCollection matches = Regex.Matches(currentLine, @"([""])[^""]*\1");
                    SystemName = matches[0].ToString().Substring(1, matches[0].ToString().Length - 2);
                }


                // A new entry opens only when no block is in progress, so "Block {" lines nested
                // inside a subsystem stay part of the outer block.
                if (Regex.IsMatch(currentLine, "Block {") && !_helpBlock) {
                    _helpBlock = true;
                    unformattedBlockElements.Add(new List<string>());
                }



                if (_helpBlock) {

                    // Lines with a brace inside quotes are not counted, and any other line counts
                    // at most one opening brace and one closing brace.
                    if (!Regex.IsMatch(currentLine, ".*[\"].*[{].*[\"].*") && !Regex.IsMatch(currentLine, ".*[\"].*[}].*[\"].*")) {

                        if (Regex.IsMatch(currentLine, ".*[{].*")) {
                            _helpOpen++;
                        }
                        if (Regex.IsMatch(currentLine, ".*[}].*")) {
                            _helpOpen--;
                        }

                    }

                    // The block's closing line drops the depth to 0 and is not stored. For
                    // example, "Block {" (depth 1) is stored, while its "}" (depth 0) is not.
                    if (_helpOpen > 0) {
                        unformattedBlockElements[unformattedBlockElements.Count - 1].Add(currentLine);
                        
                    }

                    if (_helpOpen.Equals(0)) {
                        _helpBlock = false;
                    }
                }
            }
            
            foreach (var currentBlockElement in unformattedBlockElements) {
                BlockElements.Add(new BlockElement(currentBlockElement));
            }

            // Child systems are built from each Subsystem block's captured lines, and each child
            // is given that block's SID.
            if (createSubSystems > 0){
                foreach (var currentBlockElement in BlockElements){
                    if (currentBlockElement.Type.Equals(BlockType.Subsystem)){
                        SubSystemElement.Add(new SystemElement(currentBlockElement.SubSystem,createSubSystems-1,currentBlockElement.SID));
                    }
                }
                
            }
        }
    }
}
