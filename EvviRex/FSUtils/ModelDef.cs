/*
 * Keeps one model-definition XML document in memory and answers lookups and adds entries on it;
 * the document is read from the path in FSSetting, parsed from a string, or is an empty ModelInfo
 * root. Animation elements sit directly under the root and are keyed by name and guid attributes.
 * PartInfo elements are keyed by their Name child and hold Animation, Visibility or MouseRect
 * data. Find methods look for a part whose stored condition or mouse rect matches, and Add methods
 * create a new custom_ part numbered by a per-object counter; GetVisibilityFromAnimation chains
 * the two. Mouse rects are parsed once at construction into a lookup that AddNewMouseRect keeps in
 * step with the XML, and Save writes the whole document or a filtered copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using EvviRex.Utils;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// A process-wide object is reached through Instance. Reset and FromString replace that shared
    /// object rather than changing the one they are called on, so a reference taken earlier keeps
    /// the old document.
    /// </summary>
    public class ModelDef
    {
        /// <summary>
        /// The document that every lookup and edit works on. Its DocumentElement is cached in
        /// modelDefRoot, and the two must always be set together.
        /// </summary>
        private XmlDocument modelDefXML;
        private XmlElement modelDefRoot;
        /// <summary>
        /// Counters giving the two-digit suffix of generated names. Each new object starts them at
        /// zero; they are not read from names already in the document.
        /// </summary>
        private int numCustomVisibility;
        private int numCustomAnimation;
        private int numCustomMouseRect;
        /// <summary>
        /// Maps each parsed or added mouse rect to the Name of its PartInfo; FindMouseRect searches
        /// it.
        /// </summary>
        private Dictionary<MouseRect, string> mouseRectList;
        /// <summary>
        /// Shared object, created lazily by the Instance getter.
        /// </summary>
        private static ModelDef instance;

        /// <summary>
        /// Set true by the parameterless constructor only when the file was found and parsed; the
        /// string constructor leaves it false.
        /// </summary>
        public bool LoadedSuccessfully { get; set; }

        public static ModelDef Instance
        {
            get
            {
                // The first read builds the object from the file on disk, which may fall back to
                // an empty document.
                if (instance == null)
                    instance = new ModelDef();
                return instance;
            }
            set
            {
                instance = value;
            }
        }


        /// <summary>
        /// Builds a fresh shared object from disk; this object itself is not changed.
        /// </summary>
        public void Reset()
        {
            instance = new ModelDef();
        }

        /// <summary>
        /// Parses modeldef into a new shared object. Malformed XML makes LoadXml throw before the
        /// assignment, so the current shared object stays in place.
        /// </summary>
        public void FromString(string modeldef)
        {
            instance = new ModelDef(modeldef);
        }

        public string Text
        {
            get
            {
                // Serialized form of the whole document, including every part added since loading.
                return modelDefXML.OuterXml;
            }
        }

        /// <summary>
        /// The parameterless constructor runs before the initializer. It loads the file from disk
        /// and builds the mouse-rect list from that file, and only then do the fields set here
        /// replace the XML with a copy, rooted in that copy. The mouse-rect list and the animation
        /// and mouse-rect counters are not carried over from this object.
        /// </summary>
        public ModelDef Clone()
        {
            XmlDocument cloneXML = (XmlDocument)modelDefXML.Clone();
            return new ModelDef() { modelDefXML = cloneXML, modelDefRoot = cloneXML.DocumentElement, numCustomVisibility = numCustomVisibility };
        }

        private ModelDef()
        {
            // When the file is missing or fails to parse, a document holding only an empty
            // ModelInfo root is built, so every later SelectNodes call has a root to run on.
            if (!LoadModelDef())
            {
                modelDefXML = new XmlDocument();
                XmlNode node = modelDefXML.CreateNode(XmlNodeType.Element, "ModelInfo", null);
                modelDefXML.AppendChild(node);
                modelDefRoot = modelDefXML.DocumentElement;
                LoadedSuccessfully = false;
            }
            else
            {
                LoadedSuccessfully = true;
            }
            // Runs after either branch, so the mouse-rect lookup exists even for the empty
            // document.
            ProcessMouseRects();
        }

        private ModelDef(string content)
        {
            modelDefXML = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the text
            // refers to.
            modelDefXML.XmlResolver = null;
            modelDefXML.LoadXml(content);
            modelDefRoot = modelDefXML.DocumentElement;
            ProcessMouseRects();
        }

        /// <summary>
        /// Case-sensitive match on the name attribute. Every Animation element must carry one, or
        /// the loop throws.
        /// </summary>
        public bool ContainsAnimation(string varName)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value == varName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When mask is true the result is "lowVal var ||", for example 4 and "(L:X,number)" give
        /// "4 (L:X,number) ||". Otherwise var is tested against both bounds, for example
        /// "(L:X,number) 2 &gt; (L:X,number) 5 &lt; &amp;"; the element text is escaped when the
        /// document is written.
        /// </summary>
        public string ConstructVisibiliyConditionCode(string var, int lowVal, int upVal, bool mask)
        {
            string retval;
            if (mask)
                retval = string.Format("{0} {1} ||", lowVal, var);
            else
                retval = string.Format("{0} {1} > {0} {2} < &", var, lowVal, upVal);
            return retval;
        }

        /// <summary>
        /// Turns an animation part into a visibility part with the same condition and reuses an
        /// existing visibility whose text is identical. A Code animation is reused as is. A Sim
        /// animation has its Variable wrapped by ConstructVisibiliyConditionCode with lowVal, upVal
        /// and mask. Returns the visibility part name, or null when no PartInfo has Name varName.
        /// </summary>
        public string GetVisibilityFromAnimation(string varName, int lowVal, int upVal, bool mask)
        {
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in partInfos)
            {
                if (aNode.SelectSingleNode("Name").InnerText == varName)
                {
                    // Only the first Code under the part's Animation/Parameter is used.
                    XmlNode codeNode = aNode.SelectSingleNode("Animation/Parameter/Code");
                    if (codeNode != null)
                    {
                        string visi = FindVisibilityCode(codeNode.InnerText);
                        if (visi == null)
                        {
                            visi = AddNewVisibilityCode(codeNode.InnerText);
                        }
                        return visi;
                    }
                    else
                    {
                        // Without Code, the part is expected to hold a Sim element with a Variable
                        // child.
                        XmlNode simNode = aNode.SelectSingleNode("Animation/Parameter/Sim");
                        string newCondition = ConstructVisibiliyConditionCode(simNode.SelectSingleNode("Variable").InnerText, lowVal, upVal, mask);
                        string visi = FindVisibilityCode(newCondition);
                        if (visi == null)
                        {
                            visi = AddNewVisibilityCode(newCondition);
                        }
                        return visi;
                    }
                }
            }
            return null;
        }

        public List<string> GetAnimationNames()
        {
            List<string> names = new List<string>();
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                names.Add(aNode.Attributes.GetNamedItem("name").Value);
            }
            // Sorted with the default string comparer, which is culture-sensitive.
            names.Sort();
            return names;
        }

        public List<string> GetVisibilityNames()
        {
            List<string> retval = new List<string>();
            XmlNodeList visInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in visInfos)
            {
                // Only parts with a Visibility child count, and each such part needs a Name child
                // or the call throws.
                if (aNode.SelectSingleNode("Visibility") != null)
                {
                    retval.Add(aNode.SelectSingleNode("Name").InnerText);
                }
            }
            retval.Sort();
            return retval;
        }

        /// <summary>
        /// Reads straight from the XML, so parts that ProcessMouseRects could not parse are listed
        /// as well.
        /// </summary>
        public List<string> GetMouseRectNames()
        {
            List<string> rectnames = new List<string>();
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in partInfos)
            {
                if (aNode.SelectSingleNode("MouseRect") != null)
                {
                    rectnames.Add(aNode.SelectSingleNode("Name").InnerText);
                }
            }
            rectnames.Sort();
            return rectnames;
        }

        /// <summary>
        /// Appends the attribute at the end of the node's attribute list.
        /// </summary>
        private void AddAttribute(string name, string value, XmlNode node)
        {
            XmlAttribute attribute = modelDefXML.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        private XmlNode AddChildNode(string name, string value, XmlNode parent)
        {
            // A null value leaves an empty element, used for containers such as PartInfo and
            // Parameter. Children appear in the order they are added.
            XmlNode newNode = modelDefXML.CreateNode(XmlNodeType.Element, name, null);
            if (value != null)
            {
                newNode.InnerText = value;
            }
            parent.AppendChild(newNode);
            return newNode;
        }

        /// <summary>
        /// Removes only the Animation element with that guid from under the root; its PartInfo
        /// stays.
        /// </summary>
        private void RemoveExistingAnimation(Guid aGUID)
        {
            XmlNode foundAnim = FindAnimation(aGUID);
            if (foundAnim != null)
            {
                modelDefRoot.RemoveChild(foundAnim);
            }
        }

        /// <summary>
        /// Rewrites an existing animation in place and returns an empty Parameter element for the
        /// caller to fill with Code, Lag or Sim. An Animation with aGUID must already exist. The
        /// length is rounded by Convert.ToInt32, which rounds halves to even, so 12.5 gives 12 and
        /// 13.5 gives 14.
        /// </summary>
        private XmlNode UpdateAnimation(Guid aGUID, double aLength, string aType, string aTypeParam)
        {
            XmlNode existingAnim = FindAnimation(aGUID);
            // add new informations
            existingAnim.Attributes.RemoveNamedItem("length");
            existingAnim.Attributes.RemoveNamedItem("type");
            existingAnim.Attributes.RemoveNamedItem("typeParam");
            AddAttribute("length", Convert.ToInt32(aLength).ToString(), existingAnim);
            AddAttribute("type", aType, existingAnim);
            AddAttribute("typeParam", aTypeParam, existingAnim);

            // get name
            string name = existingAnim.Attributes.GetNamedItem("name").Value;

            // A matching PartInfo keeps its Name and other children, and only AnimLength and
            // Animation are replaced. Without a match, a new PartInfo is created so the returned
            // Parameter always has a parent.
            XmlNode partNode = FindPartInfo(name);
            if (partNode != null)
            {
                XmlNode foundAnimLength = partNode.SelectSingleNode("AnimLength");
                if (foundAnimLength != null)
                    partNode.RemoveChild(foundAnimLength);
                XmlNode foundAnimParam = partNode.SelectSingleNode("Animation");
                if (foundAnimParam != null)
                    partNode.RemoveChild(foundAnimParam);
            }
            else
            {
                partNode = AddChildNode("PartInfo", null, modelDefRoot);
                AddChildNode("Name", name, partNode);
            }
            // AnimLength is written with the same rounding as the length attribute above.
            AddChildNode("AnimLength", Convert.ToInt32(aLength).ToString(), partNode);
            XmlNode parameter = AddChildNode("Animation", null, partNode);
            return AddChildNode("Parameter", null, parameter);
        }

        /// <summary>
        /// Appends only the Animation definition under the root, with the length rounded by
        /// Convert.ToInt64 and typeParam2 holding the same text as name. No PartInfo is created
        /// here.
        /// </summary>
        public void AddAnimationDef(Guid aGUID, double aLength, string aType, string aTypeParam, string newName)
        {
            XmlNode newAnim = AddChildNode("Animation", null, modelDefRoot);
            AddAttribute("name", newName, newAnim);
            AddAttribute("guid", aGUID.ToString(), newAnim);
            AddAttribute("length", Convert.ToInt64(aLength).ToString(), newAnim);
            AddAttribute("type", aType, newAnim);
            AddAttribute("typeParam2", newName, newAnim);
            AddAttribute("typeParam", aTypeParam, newAnim);
        }

        /// <summary>
        /// Creates both the Animation definition and a matching PartInfo with the same name and
        /// rounded length. Returns the empty Parameter where the caller writes the condition.
        /// </summary>
        private XmlNode AddAnimation(Guid aGUID, double aLength, string aType, string aTypeParam, string newName)
        {
            AddAnimationDef(aGUID, aLength, aType, aTypeParam, newName);

            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);

            AddChildNode("Name", newName, partNode);
            AddChildNode("AnimLength", Convert.ToInt64(aLength).ToString(), partNode);
            XmlNode parameter = AddChildNode("Animation", null, partNode);

            return AddChildNode("Parameter", null, parameter);
        }
        // returns code variable part name
        public static string FindFirstVariableCode(string code)
        {
            // Separators are matched as plain substrings, so a name containing 'if', 'els' or '-'
            // is cut there as well. For '(A:LIGHT NAV:1,bool) 1 ==' the first piece is 'A:LIGHT
            // NAV:1'; the 'A:' prefix is dropped, spaces and the colon become underscores, and the
            // result is 'LIGHT_NAV_1'. Returns null for null code or when every piece is a bare
            // number.
            string[] seperators = { "if", "els", "&", "=", ">", "<", "|", "*", "+", "-", "scmp", "(", ")", "#", "," };
            if (code != null)
            {
                string[] splitted = code.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
                foreach (string part in splitted)
                {
                    string result = part.Trim();
                    if (result.Length > 0)
                    {
                        // A piece starting with a digit is skipped when it is a bare number such
                        // as '1'. Otherwise it is cut to the text after its first space, so '5 X'
                        // yields 'X'.
                        if (Char.IsDigit(result[0]))
                        {
                            if (result.Contains(" "))
                            {
                                result = result.Substring(result.IndexOf(" "));
                            }
                            else
                            {
                                continue;
                            }
                        }
                        if (result.StartsWith("A:") || result.StartsWith("E:") || result.StartsWith("G:") || result.StartsWith("L:") || result.StartsWith("M:"))
                        {
                            result = result.Substring(2);
                        }
                        // A trailing colon is trimmed from both ends, so 'VAR:' becomes 'VAR'.
                        if (result.EndsWith(":"))
                        {
                            result = result.Trim(':');
                        }
                        if (result.Contains(":"))
                        {
                            // Keeps one character past the first colon, so 'ENG N1:12' becomes
                            // 'ENG N1:1'.
                            result = result.Substring(0, result.IndexOf(":") + 2);
                        }
                        result = result.Trim();
                        result = result.Replace(" ", "_");
                        result = result.Replace(":", "_");
                        return result;
                    }
                }
            }
            return null;
        }

        // returns sim variable name
        public static string FindFirstVariableSim(string code)
        {
            // Takes the text before the first '#', so 'TURB ENG N1:1#percent' gives
            // 'TURB_ENG_N1_1'. A string without '#' is used whole.
            string[] result = code.Split('#');
            return result[0].Replace(" ", "_").Replace(":", "_");
        }

        /// <summary>
        /// Names the new animation after the condition's first variable and the counter: MyVar with
        /// the counter at 3 gives 'custom_anim_MyVar_03'. When no variable is found the name is
        /// 'custom_anim_03'. Returns that name.
        /// </summary>
        public string AddAnimationCode(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            string varname = FindFirstVariableCode(aCondition);
            string newName;
            if (varname == null)
                newName = "custom_anim_" + numCustomAnimation.ToString("00");
            else
                newName = string.Format("custom_anim_{0}_{1:00}", varname, numCustomAnimation);
            numCustomAnimation++;
            XmlNode newAnim = AddAnimation(aGUID, aLength, aType, aTypeParam, newName);
            // One field is the Code. With two or more fields, the first is the Lag, the second the
            // Code, and any further fields are ignored. Empty fields are dropped first, so '#X'
            // counts as one field.
            string[] condition = aCondition.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            if (condition.Length > 0)
            {
                if (condition.Length == 1)
                {
                    AddChildNode("Code", condition[0], newAnim);
                }
                else
                {
                    AddChildNode("Code", condition[1], newAnim);
                    AddChildNode("Lag", condition[0], newAnim);
                }
            }
            return newName;
        }

        public void UpdateAnimationCode(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // Same field layout as AddAnimationCode, written into the Parameter that
            // UpdateAnimation has just emptied.
            XmlNode newAnim = UpdateAnimation(aGUID, aLength, aType, aTypeParam);
            string[] condition = aCondition.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            if (condition.Length == 1)
            {
                AddChildNode("Code", condition[0], newAnim);
            }
            else
            {
                AddChildNode("Code", condition[1], newAnim);
                AddChildNode("Lag", condition[0], newAnim);
            }
        }

        public string AddAnimationSim(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // Names follow the AddAnimationCode pattern, using the text before the first '#' of
            // the sim condition.
            string vaName = FindFirstVariableSim(aCondition);
            string newName;
            if (vaName == null)
                newName = "custom_anim_" + numCustomAnimation.ToString("00");
            else
                newName = string.Format("custom_anim_{0}_{1:00}", vaName, numCustomAnimation);
            numCustomAnimation++;
            XmlNode newAnim = AddAnimation(aGUID, aLength, aType, aTypeParam, newName);
            AddSimCondition(aCondition, newAnim);
            return newName;
        }

        public void UpdateAnimationSim(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // The Sim element and any Lag go into the Parameter that UpdateAnimation has just
            // emptied.
            XmlNode newAnim = UpdateAnimation(aGUID, aLength, aType, aTypeParam);
            AddSimCondition(aCondition, newAnim);
        }

        /// <summary>
        /// Null means the child is absent; an empty element gives an empty string.
        /// </summary>
        private string GetSubNodeText(XmlNode node, string name)
        {
            XmlNode subNode = node.SelectSingleNode(name);
            if (subNode != null)
                return subNode.InnerText;
            return null;
        }

        /// <summary>
        /// An absent child reads as 0, which FindAnimationSim treats as unset for Scale, Bias and
        /// Lag.
        /// </summary>
        private double GetSubNodeTextDouble(XmlNode node, string name)
        {
            XmlNode subNode = node.SelectSingleNode(name);
            if (subNode != null)
                return Converter.ToDouble(subNode.InnerText);
            return 0;
        }

        /// <summary>
        /// Adds up the values of '+'-separated MouseRectMouseFlags names, so 'LeftSingle+Wheel'
        /// gives the sum of those two values. Names are case-sensitive, any name that Enum.Parse
        /// rejects is skipped, and text with no known name gives 0.
        /// </summary>
        private uint ConvertMouseFlags(string xmlMouseFlagsText)
        {
            uint result = 0;
            if (xmlMouseFlagsText != null)
            {
                string[] flags = xmlMouseFlagsText.Split('+');
                foreach (string flag in flags)
                {
                    try
                    {
                        MouseRectMouseFlags resultFlag = (MouseRectMouseFlags)Enum.Parse(typeof(MouseRectMouseFlags), flag);
                        result += (uint)resultFlag;
                    }
                    catch
                    {
                        // Ignore exception
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts three forms. '0x' hexadecimal gives its value, so '0x1A' gives 26. A MouseRectID
        /// name gives its member value, and a plain decimal string is already accepted by
        /// Enum.TryParse. Anything else returns 0, which AddNewMouseRect treats as no id.
        /// </summary>
        public static int ParseID(string value)
        {
            if (value.StartsWith("0x"))
            {
                return Convert.ToInt32(value, 16);
            }
            MouseRectID mouseRectIDValue;
            if (Enum.TryParse(value, out mouseRectIDValue))
            {
                return (int)mouseRectIDValue;
            }
            int intValue = 0;
            int.TryParse(value, out intValue);
            return intValue;
        }

        /// <summary>
        /// The MouseRectID name of an id, or the number where it has none; ParseID reads either
        /// back.
        /// </summary>
        private static string FormatID(int value)
        {
            return Enum.GetName(typeof(MouseRectID), value) ?? value.ToString();
        }

        /// <summary>
        /// Returns the first PartInfo whose Name equals nodeName exactly, or null. Every PartInfo
        /// must have a Name child.
        /// </summary>
        private XmlNode FindNode(string nodeName)
        {
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode node in partInfos)
            {
                if (node.SelectSingleNode("Name").InnerText == nodeName)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills rect first from the part named in Copy, recursively, and then from this part's
        /// MouseRect, so any field set here overrides the copied one. A part without MouseRect, a
        /// Copy naming a missing part, or a value that fails to parse makes this throw;
        /// ProcessMouseRects then drops that part.
        /// </summary>
        private void ReadMouseRect(XmlNode partInfoNode, MouseRect rect)
        {
            // mouse rect is copy
            string copyOf = GetSubNodeText(partInfoNode, "Copy");
            if (copyOf != null)
            {
                XmlNode node = FindNode(copyOf);
                ReadMouseRect(node, rect);
            }
            XmlNode mouseRectNode = partInfoNode.SelectSingleNode("MouseRect");
            // cursor
            string cursor = GetSubNodeText(mouseRectNode, "Cursor");
            if (cursor != null)
            {
                // Cursor names are matched ignoring case.
                rect.Cursor = (MouseRectCursor)Enum.Parse(typeof(MouseRectCursor), cursor, true);
            }
            // tooltip
            string tooltipID = GetSubNodeText(mouseRectNode, "TooltipID");
            if (tooltipID != null)
            {
                rect.TooltipID = ParseID(tooltipID);
            }
            // help id
            string helpID = GetSubNodeText(mouseRectNode, "HelpID");
            if (helpID != null)
            {
                rect.HelpID = ParseID(helpID);
            }
            // mouse flags
            string mouseFlags = GetSubNodeText(mouseRectNode, "MouseFlags");
            if (mouseFlags != null)
            {
                rect.MouseFlags = ConvertMouseFlags(mouseFlags);
            }
            // event id
            string eventID = GetSubNodeText(mouseRectNode, "EventID");
            if (eventID != null)
            {
                rect.EventID = ParseID(eventID);
            }
            // callback code
            string callbackCode = GetSubNodeText(mouseRectNode, "CallbackCode");
            // CallbackCode marks the rect as Language. A CallbackJumpDragging or CallbackDragging
            // below overrides that, and CallbackDragging wins if both appear.
            if (callbackCode != null)
            {
                rect.Params = callbackCode;
                rect.MouseFunction = MouseRectFunction.Language;
            }
            // callback jumping
            XmlNode callbackJumpDragging = mouseRectNode.SelectSingleNode("CallbackJumpDragging");
            if (callbackJumpDragging != null)
            {
                rect.MouseFunction = MouseRectFunction.DragSteps;
                // XMovement is preferred and YMovement is read only without it, so this block sets
                // only one of DeltaX or DeltaY.
                bool isXMovement = true ;
                XmlNode movementNode = callbackJumpDragging.SelectSingleNode("XMovement");
                if (movementNode == null)
                {
                    isXMovement = false;
                    movementNode = callbackJumpDragging.SelectSingleNode("YMovement");
                }
                string delta = GetSubNodeText(movementNode, "Delta");
                if (delta != null && isXMovement)
                {
                    rect.DeltaX = Convert.ToInt32(delta);
                }
                else if (delta != null && !isXMovement)
                {
                    rect.DeltaY = Convert.ToInt32(delta);
                }
                string eventIdInc = GetSubNodeText(movementNode, "EventIdInc");
                if (eventIdInc != null)
                {
                    rect.IncEventID = ParseID(eventIdInc);
                }
                string eventIdDec = GetSubNodeText(movementNode, "EventIdDec");
                if (eventIdDec != null)
                {
                    rect.DecEventID = ParseID(eventIdDec);
                }
            }
            // callback code is dragging
            XmlNode callbackDragging = mouseRectNode.SelectSingleNode("CallbackDragging");
            if (callbackDragging != null)
            {
                rect.MouseFunction = MouseRectFunction.Drag;
                // Units already set by a copied part are kept when this part names only a new
                // Variable. With copied 'FLAPS#percent' and Variable GEAR, the result is
                // 'GEAR#percent'.
                string lastVar = string.Empty;
                if (rect.CallbackParams != null && rect.CallbackParams.Contains("#"))
                    lastVar = rect.CallbackParams.Substring(rect.CallbackParams.IndexOf("#"));
                string varName = GetSubNodeText(callbackDragging, "Variable");
                if (varName != null)
                {
                    rect.CallbackParams = varName;
                }
                string units = GetSubNodeText(callbackDragging, "Units");
                if (units != null)
                {
                    rect.CallbackParams += "#" + units;
                }
                else
                {
                    rect.CallbackParams += lastVar;
                }
                string scaleText = GetSubNodeText(callbackDragging, "Scale");
                if (scaleText != null)
                {
                    rect.VarScale = Converter.ToDouble(scaleText);
                }
                string scaleXText = GetSubNodeText(callbackDragging, "XScale");
                if (scaleXText != null)
                {
                    rect.ScaleX = Converter.ToDouble(scaleXText);
                }
                string scaleYText = GetSubNodeText(callbackDragging, "YScale");
                if (scaleYText != null)
                {
                    rect.ScaleY = Converter.ToDouble(scaleYText);
                }
                string minValueText = GetSubNodeText(callbackDragging, "MinValue");
                if (minValueText != null)
                {
                    rect.MinValue = Convert.ToInt32(minValueText);
                }
                string maxValueText = GetSubNodeText(callbackDragging, "MaxValue");
                if (maxValueText != null)
                {
                    rect.MaxValue = Convert.ToInt32(maxValueText);
                }
                string eventIdText = GetSubNodeText(callbackDragging, "EventID");
                if (eventIdText != null)
                {
                    rect.CallbackEventID = ParseID(eventIdText);
                }
            }
        }

        /// <summary>
        /// Rebuilds the lookup from every PartInfo that has both a Name and a MouseRect child.
        /// Parts whose rect cannot be read are skipped silently. When two parts give equal rects,
        /// only the first name in document order is kept.
        /// </summary>
        private void ProcessMouseRects()
        {
            mouseRectList = new Dictionary<MouseRect, string>();
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            if (partInfos != null)
            {
                foreach (XmlNode partInfoNode in partInfos)
                {
                    XmlNode nameNode = partInfoNode.SelectSingleNode("Name");
                    if (nameNode != null && partInfoNode.SelectSingleNode("MouseRect") != null)
                    {
                        try
                        {
                            MouseRect mouseRect = new MouseRect();
                            ReadMouseRect(partInfoNode, mouseRect);
                            if (!mouseRectList.ContainsKey(mouseRect))
                            {
                                mouseRectList.Add(mouseRect, nameNode.InnerText);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares each key with MouseRect's == operator instead of using the dictionary lookup.
        /// Returns the first matching part name, or null.
        /// </summary>
        public string FindMouseRect(MouseRect rect)
        {
            foreach (MouseRect key in mouseRectList.Keys)
            {
                if (key == rect)
                {
                    return mouseRectList[key];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the '+'-joined name list that ConvertMouseFlags reads back, one name for each
        /// enum value whose bits are all set in mouseFlags, in the order Enum.GetValues returns
        /// them. Wheel and the three values written here as numbers are never listed.
        /// </summary>
        private string GetMouseFlagsString(uint mouseFlags)
        {
            string result = string.Empty;
            foreach (uint flag in Enum.GetValues(typeof(MouseRectMouseFlags)))
            {
                if (flag != 0x20800000 && flag != 0x82000000 && flag != 0x41000000 && flag != (uint)MouseRectMouseFlags.Wheel && (mouseFlags & flag) == flag)
                {
                    if (result.Length > 0)
                    {
                        result += "+";
                    }
                    result += Enum.GetName(typeof(MouseRectMouseFlags), flag);
                }
            }
            return result;
        }

        /// <summary>
        /// Registers rect in the lookup and writes it as a new PartInfo, the inverse of
        /// ReadMouseRect. The name uses the first variable of rect.Params: 'custom_rec_X_02' with
        /// one and 'custom_mrec_02' without. Dictionary.Add throws when the dictionary already
        /// holds an equal key, and that happens before any XML is written.
        /// </summary>
        public string AddNewMouseRect(MouseRect rect)
        {
            string varname = FindFirstVariableCode(rect.Params);
            string newName;
            if (varname == null)
                newName = "custom_mrec_" + numCustomMouseRect.ToString("00");
            else
                newName = string.Format("custom_rec_{0}_{1:00}", varname, numCustomMouseRect);
            numCustomMouseRect++;

            mouseRectList.Add(rect, newName);

            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);
            AddChildNode("Name", newName, partNode);
            XmlNode mouseRectNode = AddChildNode("MouseRect", null, partNode);

            AddChildNode("Cursor", rect.Cursor.ToString(), mouseRectNode);

            // Ids of 0 are left out, matching ParseID returning 0 for an absent id. Nonzero ids
            // are written by name where MouseRectID has one.
            if (rect.TooltipID != 0)
            {
                AddChildNode("TooltipID", FormatID(rect.TooltipID), mouseRectNode);
            }

            if (rect.HelpID != 0)
            {
                AddChildNode("HelpID", FormatID(rect.HelpID), mouseRectNode);
            }

            if (rect.EventID != 0)
            {
                AddChildNode("EventID", FormatID(rect.EventID), mouseRectNode);
            }

            if (rect.TooltipText != null)
            {
                AddChildNode("TooltipText", rect.TooltipText, mouseRectNode);
            }

            // MouseFlags is written unless it is LeftSingle alone, the default.
            if (rect.MouseFlags != (uint)MouseRectMouseFlags.LeftSingle)
            {
                AddChildNode("MouseFlags", GetMouseFlagsString(rect.MouseFlags), mouseRectNode);
            }

            if (rect.MouseFunction == MouseRectFunction.Language)
            {
                AddChildNode("CallbackCode", rect.Params, mouseRectNode);
            }
            else if (rect.MouseFunction == MouseRectFunction.Drag)
            {
                XmlNode dragging = AddChildNode("CallbackDragging", null, mouseRectNode);
                if (rect.CallbackParams != null)
                {
                    // CallbackParams must hold 'variable#units' here. Text without '#' makes the
                    // Units lookup throw after Variable has already been added.
                    string[] variableParts = rect.CallbackParams.Split(new char[] { '#' });
                    AddChildNode("Variable", variableParts[0], dragging);
                    AddChildNode("Units", variableParts[1], dragging);
                }
                // Scale, MinValue and MaxValue are always written; XScale and YScale only when
                // they differ from 1.0.
                AddChildNode("Scale", rect.VarScale.ToString(), dragging);
                if (rect.ScaleX != 1.0)
                {
                    AddChildNode("XScale", rect.ScaleX.ToString(), dragging);
                }
                if (rect.ScaleY != 1.0)
                {
                    AddChildNode("YScale", rect.ScaleY.ToString(), dragging);
                }
                AddChildNode("MinValue", rect.MinValue.ToString(), dragging);
                AddChildNode("MaxValue", rect.MaxValue.ToString(), dragging);
                if (rect.CallbackEventID != 0)
                {
                    AddChildNode("EventID", FormatID(rect.CallbackEventID), dragging);
                }
            }
            else if (rect.MouseFunction == MouseRectFunction.DragSteps)
            {
                XmlNode dragging = AddChildNode("CallbackJumpDragging", null, mouseRectNode);
                XmlNode movement;
                // H or V
                if (rect.DeltaY == 0)
                {
                    movement = AddChildNode("XMovement", null, dragging);
                    AddChildNode("Delta", rect.DeltaX.ToString(), movement);
                }
                else
                {
                    movement = AddChildNode("YMovement", null, dragging);
                    AddChildNode("Delta", rect.DeltaY.ToString(), movement);
                }
                if (rect.IncEventID != 0)
                {
                    AddChildNode("EventIdInc", FormatID(rect.IncEventID), movement);
                }
                if (rect.DecEventID != 0)
                {
                    AddChildNode("EventIdDec", FormatID(rect.DecEventID), movement);
                }
            }
            return newName;
        }

        /// <summary>
        /// Splits 'variable#units#scale#bias#lag' into Variable, Units, Scale and Bias under a new
        /// Sim element. Lag goes beside Sim under param, which is where FindAnimationSim reads it.
        /// Empty fields are dropped before positions are counted, so 'V##2' writes 2 as Units. An
        /// empty or all-'#' condition writes nothing.
        /// </summary>
        private void AddSimCondition(string condition, XmlNode param)
        {
            string[] varcond = condition.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            if (varcond.Length > 0)
            {
                XmlNode simNode = AddChildNode("Sim", null, param);
                AddChildNode("Variable", varcond[0], simNode);
                if (varcond.Length > 1)
                {
                    AddChildNode("Units", varcond[1], simNode);
                }
                if (varcond.Length > 2)
                {
                    AddChildNode("Scale", varcond[2], simNode);
                }
                if (varcond.Length > 3)
                {
                    AddChildNode("Bias", varcond[3], simNode);
                }
                if (varcond.Length > 4)
                {
                    AddChildNode("Lag", varcond[4], param);
                }
            }
        }

        /// <summary>
        /// Creates PartInfo/Visibility/Parameter/Sim for the condition and returns the new name,
        /// such as 'custom_vis_V_00'. FindVisibilitySim later matches such parts on Variable and
        /// Units only.
        /// </summary>
        public string AddNewVisibilitySim(string condition)
        {
            string varname = FindFirstVariableSim(condition);
            string newName;
            if (varname == null)
                newName = "custom_vis_" + numCustomVisibility.ToString("00");
            else
                newName = string.Format("custom_vis_{0}_{1:00}", varname, numCustomVisibility);
            numCustomVisibility++;

            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);
            AddChildNode("Name", newName, partNode);
            XmlNode visibility = AddChildNode("Visibility", null, partNode);
            XmlNode parameter = AddChildNode("Parameter", null, visibility);

            AddSimCondition(condition, parameter);
            return newName;
        }

        /// <summary>
        /// Accepts either a bare code or three '#' fields whose second is the lag and third the
        /// code; the first of the three is not read, and any other count throws. Runs of whitespace
        /// are collapsed on both sides before the exact comparison, but only the stored code is
        /// trimmed. A missing Lag counts as 0. For 'x#2#(L:A,  number)' it looks for code '(L:A,
        /// number)' with lag 2.
        /// </summary>
        public string FindAnimationCode(string condition)
        {
            string[] cond = condition.Split(new char[] { '#' });

            string string_to_find = string.Empty;
            double lagsToFind = 0;
            if (cond.Length == 1)
            {
                string_to_find = cond[0];
            }
            else if (cond.Length == 3)
            {
                string_to_find = cond[2];
                lagsToFind = Converter.ToDouble(cond[1]);
            }
            else
            {
                throw new System.Exception(string.Format("Animation code with length {0} not expected", cond.Length));
            }
            string_to_find = System.Text.RegularExpressions.Regex.Replace(string_to_find, @"\s+", " ");
            XmlNodeList visInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in visInfos)
            {
                XmlNode codeNode = aNode.SelectSingleNode("Animation/Parameter/Code");
                if (codeNode != null)
                {
                    string result = System.Text.RegularExpressions.Regex.Replace(codeNode.InnerText.Trim(), @"\s+", " ");

                    XmlNode lagsNode = aNode.SelectSingleNode("Animation/Parameter/Lag");
                    double lags = 0;
                    if (lagsNode != null)
                        lags = Converter.ToDouble(lagsNode.InnerText);

                    if (result == string_to_find && lags == lagsToFind)
                    {
                       return aNode.SelectSingleNode("Name").InnerText ;
                    }
                }
            }
            return null;
        }

        public string FindAnimationSim(string condition)
        {
            // Condition must contain at least one '#' ("variable#units[#scale[#bias[#lag]]]"),
            // otherwise cond[1] throws. A scale of 1, or a bias or lag of 0, in the condition
            // matches any stored value.
            string[] cond = condition.Split(new char[] { '#' });
            string var = cond[0]; // var to match
            string unitVar = cond[1]; // unit to match
            double scaleCond = 1;
            if (cond.Length > 2)
            {
                scaleCond = Converter.ToDouble(cond[2]);
            }
            double biasCond = 0;
            if (cond.Length > 3)
            {
                biasCond = Converter.ToDouble(cond[3]);
            }
            double lagCond = 0;
            if (cond.Length > 4)
            {
                lagCond = Converter.ToDouble(cond[4]);
            }
            XmlNodeList visInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in visInfos)
            {
                string variable = null;
                string units = null;
                double scale = 1;
                double bias = 0;
                double lags = 0;
                // is a copy?
                string copyText = GetSubNodeText(aNode, "Copy");
                if (copyText != null)
                {
                    XmlNode copyNode = FindNode(copyText);
                    if (copyNode != null)
                    {
                        XmlNode simNode = copyNode.SelectSingleNode("Animation/Parameter/Sim");
                        if (simNode != null)
                        {
                            variable = GetSubNodeText(simNode, "Variable");
                            units = GetSubNodeText(simNode, "Units");
                            scale = GetSubNodeTextDouble(simNode, "Scale");
                            bias = GetSubNodeTextDouble(simNode, "Bias");
                        }
                        // The copied part's Lag is read from its Parameter, beside its Sim.
                        lags = GetSubNodeTextDouble(copyNode, "Animation/Parameter/Lag");
                    }
                }
                // Only parts with their own Sim are candidates, so a part that is only a Copy
                // never matches. A missing Scale reads as 0 and then falls back to the copied
                // value: a part with no Scale that copies one with Scale 2 matches a condition
                // scale of 2.
                XmlNode simAnimNode = aNode.SelectSingleNode("Animation/Parameter/Sim");
                if (simAnimNode != null)
                {
                    string varSimNode = GetSubNodeText(simAnimNode, "Variable");
                    string unitVarSimNode = GetSubNodeText(simAnimNode, "Units");
                    double scaleSimNode = GetSubNodeTextDouble(simAnimNode, "Scale");
                    double biasSimNode = GetSubNodeTextDouble(simAnimNode, "Bias");
                    // Lag sits beside Sim, under the Parameter.
                    double lagSimNode = GetSubNodeTextDouble(aNode, "Animation/Parameter/Lag");
                    // if everything is the same return part name
                    if ((varSimNode == var || (varSimNode == null && (variable == var))) &&
                        (unitVarSimNode == unitVar || (unitVarSimNode == null && (units == unitVar))) &&
                        (scaleCond == 1 || scaleSimNode == scaleCond || (scaleSimNode == 0 && scale == scaleCond)) &&
                        (biasCond == 0 || biasSimNode == biasCond || (biasSimNode == 0 && bias == biasCond) ) &&
                        (lagCond == 0 || lagSimNode == lagCond || (lagSimNode == 0 && lags == lagCond)))
                    {
                        return aNode.SelectSingleNode("Name").InnerText;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Needs at least one '#' in condition. Parts match on exact Variable and Units text, and
        /// any Scale or Bias fields are ignored.
        /// </summary>
        public string FindVisibilitySim(string condition)
        {
            string[] cond = condition.Split(new char[] { '#' });
            string var = cond[0]; // var to match
            string unitVar = cond[1]; // unit to match

            XmlNodeList visInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in visInfos)
            {
                XmlNode simNode = aNode.SelectSingleNode("Visibility/Parameter/Sim");
                if (simNode != null)
                {
                    XmlNode varSimNode = simNode.SelectSingleNode("Variable");
                    XmlNode unitVarSimNode = simNode.SelectSingleNode("Units");
                    if (varSimNode != null && (varSimNode.InnerText == var) && unitVarSimNode != null && (unitVarSimNode.InnerText == unitVar))
                    {
                        return aNode.SelectSingleNode("Name").InnerText;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the condition text unchanged as Code, so FindVisibilityCode finds it again only
        /// with the identical string.
        /// </summary>
        public string AddNewVisibilityCode(string condition)
        {
            string varname = FindFirstVariableCode(condition);
            string newName;
            if (varname == null)
                newName = "custom_vis_" + numCustomVisibility.ToString("00");
            else
                newName = string.Format("custom_vis_{0}_{1:00}", varname, numCustomVisibility);
            numCustomVisibility++;
            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);
            AddChildNode("Name", newName, partNode);
            XmlNode visibility = AddChildNode("Visibility", null, partNode);
            XmlNode parameter = AddChildNode("Parameter", null, visibility);
            AddChildNode("Code", condition, parameter);
            return newName;
        }

        /// <summary>
        /// Exact string comparison, with no trimming or whitespace folding.
        /// </summary>
        public string FindVisibilityCode(string condition)
        {
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in partInfos)
            {
                XmlNode codeNode = aNode.SelectSingleNode("Visibility/Parameter/Code");
                if (codeNode != null)
                {
                    if (condition == codeNode.InnerText)
                    {
                        return aNode.SelectSingleNode("Name").InnerText;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the path from a new FSSetting on each call and checks only that the file exists.
        /// </summary>
        public static bool XMLFound()
        {
            FSSetting fsSetting = new FSSetting();

            if (!File.Exists(fsSetting.ModelDefPath))
                return false;
            return true;
        }

        /// <summary>
        /// Any load or parse error is caught and reported as false. modelDefXML may then hold an
        /// empty document, which the constructor replaces.
        /// </summary>
        private bool LoadModelDef()
        {
            if (!XMLFound())
                return false;
            try
            {
                FSSetting fsSetting = new FSSetting();
                modelDefXML = new XmlDocument();
                modelDefXML.XmlResolver = null;
                modelDefXML.Load(fsSetting.ModelDefPath);
                modelDefRoot = modelDefXML.DocumentElement;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the Copy target of every part whose Name is already in names, so a filtered Save
        /// keeps the parts that the listed ones copy from. A name added during the pass is itself
        /// followed only for parts later in document order, and the same target can be added more
        /// than once.
        /// </summary>
        public void AddCopyNames(List<string> names)
        {
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in partInfos)
            {
                XmlNode nameNode = aNode.SelectSingleNode("Name");
                XmlNode copyNode = aNode.SelectSingleNode("Copy");
                if (copyNode != null && names.Contains(nameNode.InnerText))
                {
                    names.Add(copyNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Without onlyAnims the live document is written as is. With a list, a clone is pruned and
        /// written, and this object stays untouched. The pruning removes every AnimationGroup under
        /// the root, every comment, each Animation whose name is not listed, and each PartInfo
        /// whose Name is not listed. A PartInfo without a Name is kept.
        /// </summary>
        public void Save(string filename, List<string> onlyAnims = null)
        {
            if (onlyAnims != null)
            {
                XmlDocument exportXML = (XmlDocument)modelDefXML.Clone();
                XmlNode root = exportXML.DocumentElement;
                // remove all animation groups
                foreach (XmlNode aNode in root.SelectNodes("AnimationGroup"))
                {
                    aNode.ParentNode.RemoveChild(aNode);
                }
                // remove ALL comments
                foreach (XmlNode aNode in root.SelectNodes("//comment()"))
                {
                    aNode.ParentNode.RemoveChild(aNode);
                }

                // remove all unused animations
                XmlNodeList animations = root.SelectNodes("Animation");
                foreach (XmlNode aNode in animations)
                {
                    if (!onlyAnims.Contains(aNode.Attributes.GetNamedItem("name").Value))
                    { 
                        aNode.ParentNode.RemoveChild(aNode);
                    }
                }
                // remove all unassigned part infos
                XmlNodeList partInfos = root.SelectNodes("PartInfo");
                foreach (XmlNode aNode in partInfos)
                {
                    XmlNode nameNode = aNode.SelectSingleNode("Name");
                    if (nameNode != null)
                        if(!onlyAnims.Contains(nameNode.InnerText))
                            aNode.ParentNode.RemoveChild(aNode);
                }
                exportXML.Save(filename);

            }
            else
            {
                modelDefXML.Save(filename);
            }
        }

        /// <summary>
        /// Case-sensitive, like ContainsAnimation; FindGUID and the type lookups below compare
        /// names ignoring case.
        /// </summary>
        public bool HasAnimationName(string name)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Guids are compared ignoring case against Guid.ToString(), the hyphenated form without
        /// braces, so a stored value in braces never matches. Returns 'unknown', not null, when
        /// nothing matches.
        /// </summary>
        public string FindAnimationName(Guid GUID)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("guid").Value.ToUpper() == GUID.ToString().ToUpper())
                    return aNode.Attributes.GetNamedItem("name").Value;
            }
            return "unknown";
        }

        /// <summary>
        /// Same comparison as FindAnimationName, but returns the element or null. Every Animation
        /// needs a guid attribute.
        /// </summary>
        private XmlNode FindAnimation(Guid GUID)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("guid").Value.ToUpper() == GUID.ToString().ToUpper())
                    return aNode;
            }
            return null;
        }

        /// <summary>
        /// Same search as FindNode: the first PartInfo whose Name matches exactly, or null.
        /// </summary>
        private XmlNode FindPartInfo(string name)
        {
            XmlNodeList partInfos = modelDefRoot.SelectNodes("PartInfo");
            foreach (XmlNode aNode in partInfos)
            {
                if (aNode.SelectSingleNode("Name").InnerText == name)
                    return aNode;
            }
            return null;
        }

        /// <summary>
        /// Returns the stored guid text, not a Guid, for the first Animation whose name matches
        /// ignoring case, using ToLower with the current culture.
        /// </summary>
        public string FindGUID(string name)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                    return aNode.Attributes.GetNamedItem("guid").Value;
            }
            return null;
        }

        /// <summary>
        /// Returns the type attribute text as an object. An Animation matched by name that has no
        /// type attribute makes this throw.
        /// </summary>
        public object FindType(string name)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                    return aNode.Attributes.GetNamedItem("type").Value;
            }
            return null;
        }

        /// <summary>
        /// Both spellings, typeParam and typeparam, are accepted because XML attribute names are
        /// case-sensitive. A matched Animation with neither is passed over and the search goes on.
        /// </summary>
        public object FindTypeParam(string name)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    if (aNode.Attributes.GetNamedItem("typeParam") != null)
                    {
                        return aNode.Attributes.GetNamedItem("typeParam").Value;
                    }
                    else if (aNode.Attributes.GetNamedItem("typeparam") != null)
                    {
                        return aNode.Attributes.GetNamedItem("typeparam").Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup for typeParam2, which AddAnimationDef fills with the animation's own name.
        /// </summary>
        public object FindTypeParam2(string name)
        {
            XmlNodeList animations = modelDefRoot.SelectNodes("Animation");
            foreach (XmlNode aNode in animations)
            {
                if (aNode.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    if (aNode.Attributes.GetNamedItem("typeParam2") != null)
                    {
                        return aNode.Attributes.GetNamedItem("typeParam2").Value;
                    }
                    else if (aNode.Attributes.GetNamedItem("typeparam2") != null)
                    {
                        return aNode.Attributes.GetNamedItem("typeparam2").Value;
                    }
                }
            }
            return null;
        }
    }
    
}
