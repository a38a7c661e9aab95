/*
 * Parses one block's raw .mdl lines into a type, a name and a SID, in a single pass that fills
 * each value from the first line that supplies it. For a Subsystem block it also collects the
 * lines of the nested "System {" section. SystemElement later parses those lines as a child
 * system.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SimulinkWebVisu.ModelElements
{
    public class BlockElement
    {
        // Public Properties
        public string Name { get; }
        public int SID { get; }
        public BlockType Type { get; }
        /// <summary>
        /// Holds the nested section's lines, from its "System {" line up to but not including its
        /// closing brace. The list stays empty when no such section is captured.
        /// </summary>
        public List<string> SubSystem;

        // Private Properties
        private List<string> RawBlock;

        public BlockElement(List<string> _RawBlock) {

            int _helpOpen = 0;
            bool foundSubsystem = false;
            RawBlock = new List<string>();
            SubSystem = new List<string>();

            Name = "";
            SID = 0;
            Type = BlockType.noType;
            RawBlock = _RawBlock;

            foreach (var currentLine in RawBlock) {

                // Type checks run only until a type is set, so the first "BlockType" line decides
                // the type. On that line the tests run in order, and a later match overwrites an
                // earlier one. For example, "BlockType ModelReference" first matches the Reference
                // pattern and then the ModelReference one, so it ends as ModelReference.
                if (Type.Equals(BlockType.noType))
                {

                    if (Regex.IsMatch(currentLine, "BlockType.*Inport"))
                        Type = BlockType.Inport;
                    if (Regex.IsMatch(currentLine, "BlockType.*Outport"))
                        Type = BlockType.Outport;
                    if (Regex.IsMatch(currentLine, "BlockType.*Reference"))
                        Type = BlockType.Reference;
                    if (Regex.IsMatch(currentLine, "BlockType.*SubSystem"))
                        Type = BlockType.Subsystem;
                    if (Regex.IsMatch(currentLine, "BlockType.*ModelReference"))
                        Type = BlockType.ModelReference;
                    if (Regex.IsMatch(currentLine, "BlockType.*DiscreteTransferFcn"))
                        Type = BlockType.DiscreteTransferFcn;
                    if (Regex.IsMatch(currentLine, "BlockType.*Scope"))
                        Type = BlockType.Scope;

                    // A BlockType line that matches none of the known kinds gives Unknown, which
                    // also ends further type checks.
                    if (Regex.IsMatch(currentLine, "BlockType.*"))
                    {
                        if (Type.Equals(BlockType.noType))
                        {
                            Type = BlockType.Unknown;
                        }
                    }


                }

                // The first quoted string on the line becomes the name, with its quotes stripped:
                // Name "Gain 1" gives Gain 1.
                if (Name.Equals("") && Regex.IsMatch(currentLine, "Name.*[\"].*[\"]")) {
                    MatchCollection matches = Regex.Matches(currentLine, @"([""])[^""]*\1");
                    Name = matches[0].ToString().Substring(1, matches[0].ToString().Length - 2);
                }

                // A value of 0 means "not found yet". SID "12" gives 12, and int.Parse throws if
                // the quoted text is not an integer.
                if (SID.Equals(0)&& Regex.IsMatch(currentLine, "SID.*[\"].*[\"]"))
                {
                    MatchCollection matches = Regex.Matches(currentLine, @"([""])[^""]*\1");
                    SID = int.Parse(matches[0].ToString().Substring(1, matches[0].ToString().Length - 2));
                }

                if (Type.Equals(BlockType.Subsystem))
                {
                    // Capture starts only once type, SID and name are all known, so a "System {"
                    // line seen before them is not captured.
                    if (!SID.Equals(0) && !Name.Equals("")&& Regex.IsMatch(currentLine, "System {"))
                    {
                        foundSubsystem = true;
                    }
                }


                if ((Type.Equals(BlockType.Subsystem) && !SID.Equals(0) && !Name.Equals("")) && foundSubsystem) {

                    // Counts one brace per line at most, ignoring braces inside quoted strings; lines
                    // are stored while the depth is above zero, so the closing line is excluded.
                    if (Regex.IsMatch(currentLine, ".*[{].*") && !Regex.IsMatch(currentLine, ".*[\"].*[{].*[\"].*")) {
                        _helpOpen++;
                    }
                    if (Regex.IsMatch(currentLine, ".*[}].*") && !Regex.IsMatch(currentLine, ".*[\"].*[}].*[\"].*")) {
                        _helpOpen--;
                    }

                    // Trace: "System {" brings the depth to 1 and is stored, an inner "Block {"
                    // brings it to 2 and its "}" back to 1, and both are stored. The section's own
                    // "}" brings the depth to 0, so that line is not stored.
                    if (_helpOpen > 0) {
                        SubSystem.Add(currentLine);
                    }
                }
            }
        }
    }
}
