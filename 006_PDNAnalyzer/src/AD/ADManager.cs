/*
 * Wraps the host design application's scripting API for a power-network analysis tool. It reads
 * nets and components from the current PCB board into the tool's own NetObject and ComponentObject
 * types, writes log lines to the host message panel and edits the board before analysis. Most
 * board queries follow one pattern: create a board iterator, filter it by object kind over all
 * layers, walk it with FirstPCBObject/NextPCBObject, and destroy it in a finally block so an
 * exception or early return still releases it. Board edits rename nets, designators and pins to
 * cleaned or unique names and return old-to-new dictionaries. Virtual components are built from
 * pad copies offset by how many copies of each pad already exist.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DXP;
using EDP;
using PCB;
using PDNAnalyzer.Data;
using PDNAnalyzer.Common;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Melnotro Designer Manager Class
/// </summary>
namespace PDNAnalyzer.AD
{
    /// <summary>
    /// Static helpers do the board work, and the instance members implement IADManager. The
    /// instance members read host state from the global client and PCB server on each call, and the
    /// class holds no fields of its own.
    /// </summary>
    public class ADManager : IADManager
    {
        #region Private Static Methods

        /// <summary>
        /// Output log message to Melnotro Designer message panel
        /// </summary>
        /// <param name="documentString">因Altium Designer 2013 release版开始datamanager不再支持添加消息报告，documentString参数已无意义</param>
        /// <param name="messageClass">消息类型</param>
        /// <param name="message">消息内容</param>
        private static void OutputMessageInternal(string documentString, MessageClass messageClass, string message)
        {
            // Any missing link in the chain of client, workspace and messages manager makes the
            // call return quietly, so logging is skipped rather than raised as an error when the
            // host has no session to report to.
            IClient client = DXP.GlobalVars.Client;
            if (client == null)
            {
                return;
            }

            IWorkspace workspace = client.GetDXPWorkspace();
            if (workspace == null)
            {
                return;
            }

            if (workspace.DM_MessagesManager() == null)
            {
                return;
            }

            String source = "PDN Analyzer";
            // The integer value of messageClass indexes both this array and imageIndex below, so
            // both must list their entries in the enum's order; for example the prefix "[Warning]"
            // is picked only when the warning class has integer value 2.
            String[] messageType = { "[Error]", "[Fatal Error]", "[Warning]", "[Hint]", "[Info]" };

            // Errors and fatal errors share one image index, and hints and infos share another, so
            // only three distinct icons are used for five classes.
            int[] imageIndex = { 74, 74, 73,72,72};

            // The bracketed prefix goes in the class column, the text in the message column and
            // the fixed tool name in the source column, while documentString is passed through
            // unchanged as the document argument.
            workspace.DM_MessagesManager().AddMessage(messageType[Convert.ToInt32(messageClass)], message, source, documentString, "", "",
                   imageIndex[Convert.ToInt32(messageClass)], false, "", "");
        }

        /// <summary>
        /// Collects the primitives of one object kind, across all layers, whose unique id equals
        /// uniqueID. A null board gives an empty list, and several matches are all returned rather
        /// than only the first.
        /// </summary>
        private static IEnumerable<IPCB_Primitive> GetPrimitiveByUniqueID(IPCB_Board ownerBoard, TObjectId objectId, string uniqueID)
        {
            List<IPCB_Primitive> result = new List<IPCB_Primitive>();
            if(ownerBoard == null)
            {
                return result;
            }

            // The iterator is released in the finally block, so it is destroyed even if a getter
            // throws while the board is being walked.
            IPCB_BoardIterator boardIter = ownerBoard.BoardIterator_Create();
            try
            {
                TObjectSet objset = new TObjectSet();
                objset.Add(objectId);
                boardIter.AddFilter_ObjectSet(objset);
                boardIter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                boardIter.AddFilter_Method(TIterationMethod.eProcessAll);
                
                IPCB_Primitive prim = boardIter.FirstPCBObject();
                while(prim != null)
                {
                    string id = prim.GetState_UniqueId();
                    if(id == uniqueID)
                    {
                        result.Add(prim);
                    }

                    prim = boardIter.NextPCBObject();
                }
            }
            finally
            {
                ownerBoard.BoardIterator_Destroy(ref boardIter);    
            }

            return result;
        }

        /// <summary>
        /// Resolves a ComponentObject to a board component in three steps. A single designator
        /// match is returned directly; with several matches, the one whose unique id equals the
        /// object's UniqueID wins; otherwise the first match is used. Each fallback writes a
        /// warning to the message panel, and a designator with no match logs an error and yields
        /// null.
        /// </summary>
        private static IPCB_Component GetMatchedPcbComponent(IPCB_Board ownerBoard, ComponentObject componentObject)
        {
            if(componentObject == null)
            {
                return null;
            }

            IEnumerable<IPCB_Component> lstComp = ADManager.GetPcbComponentByDesignator(ownerBoard, componentObject.Designator);
            // The helper returns a List, so Count() and ElementAt below read it directly instead
            // of running the board scan again.
            if(lstComp == null || lstComp.Count() == 0)
            {
                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Error, "Can not found component " + componentObject.Designator);

                return null;
            }

            if(lstComp.Count() == 1)
            {
                return lstComp.ElementAt(0);
            }
            else
            {
                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Warning, "Duplicated component found " + componentObject.Designator);

                // Designators can repeat on a board, so the UniqueID stored on the ComponentObject
                // is compared to tell the duplicates apart.
                foreach(IPCB_Component comp in lstComp)
                {
                    if(comp.GetState_UniqueId() == componentObject.UniqueID)
                    {
                        return comp;
                    }
                }

                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Warning, "First found component is used " + componentObject.Designator);

                return lstComp.ElementAt(0);
            }
        }

        /// <summary>
        /// Same three-step resolution as GetMatchedPcbComponent, but keyed on the pin descriptor
        /// string and returning a pad. One match is returned as is, several are narrowed by
        /// UniqueID, and if none of those match, the first pad found is used after a warning.
        /// </summary>
        private static IPCB_Pad GetMatchedPcbPad(IPCB_Board ownerBoard, PinObject pinObj)
        {
            if(pinObj == null)
            {
                return null;
            }

            IEnumerable<IPCB_Pad> lstPad = ADManager.GetPadByDescriptor(ownerBoard, pinObj.Descriptor);
            if(lstPad == null || lstPad.Count() == 0)
            {
                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Error, "Can not found pin " + pinObj.Descriptor);

                return null;
            }

            if(lstPad.Count() == 1)
            {
                return lstPad.ElementAt(0);
            }
            else
            {
                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Warning, "Duplicated pin found " + pinObj.Designator);

                foreach(IPCB_Pad pad in lstPad)
                {
                    if(pad.GetState_UniqueId() == pinObj.UniqueID)
                    {
                        return pad;
                    }
                }

                ADManager.OutputMessageInternal(ownerBoard.GetState_FileName(),
                    MessageClass.eMessage_Warning, "First found pin is used " + pinObj.Designator);

                return lstPad.ElementAt(0);
            }
        }

        /// <summary>
        /// Scans every pad object on all layers and keeps those whose pin descriptor string equals
        /// descriptor exactly, with a case-sensitive ordinal comparison. An empty result means no
        /// pad on the board carries that descriptor.
        /// </summary>
        private static IEnumerable<IPCB_Pad> GetPadByDescriptor(IPCB_Board ownerBoard, string descriptor)
        {
            List<IPCB_Pad> result = new List<IPCB_Pad>();

            IPCB_BoardIterator iter = ownerBoard.BoardIterator_Create();
            try
            {
                iter.AddFilter_ObjectSet(new TObjectSet(new TObjectId[] { TObjectId.ePadObject }));
                iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                iter.AddFilter_Method(TIterationMethod.eProcessAll);

                IPCB_Primitive prim = iter.FirstPCBObject();
                while (prim != null)
                {
                    IPCB_Pad pad = prim as IPCB_Pad;
                    string pnDescriptor = pad.GetState_PinDescriptorString();
                    if (pad != null && pnDescriptor == descriptor)
                    {
                        result.Add(pad);
                    }

                    prim = iter.NextPCBObject();
                }
            }
            finally
            {
                ownerBoard.BoardIterator_Destroy(ref iter);   
            }

            return result;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Writes a text dump of one object kind. It emits one line per component as "comp
        /// &lt;descriptor&gt; &lt;uniqueid&gt;" or per pad as "pad &lt;pin descriptor&gt;
        /// &lt;uniqueid&gt;"; any other kind is still iterated but writes nothing, leaving an empty
        /// file.
        /// </summary>
        public static void SaveObjsToFile(IPCB_Board ownerBoard, TObjectId objId, string fileName)
        {
            if(ownerBoard == null)
            {
                return; 
            }

            // StreamWriter with only a path replaces an existing file. The writer and the iterator
            // are both released in the finally block, the writer first.
            TextWriter writer = new StreamWriter(fileName);
            IPCB_BoardIterator boardIter = ownerBoard.BoardIterator_Create();
            try
            {
                TObjectSet objset = new TObjectSet();
                objset.Add(objId);
                boardIter.AddFilter_ObjectSet(objset);
                boardIter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                boardIter.AddFilter_Method(TIterationMethod.eProcessAll);

                IPCB_Primitive prim = boardIter.FirstPCBObject();
                while (prim != null)
                {
                    // The kind test uses objId rather than the primitive's own id; this works
                    // because the iterator filter only yields objects of kind objId.
                    if (objId == TObjectId.eComponentObject)
                    {
                        IPCB_Component comp = prim as IPCB_Component;
                        var line = string.Format("comp {0} {1}", comp.GetState_DescriptorString(), comp.GetState_UniqueId());
                        writer.WriteLine(line);
                    }
                    else if (objId == TObjectId.ePadObject)
                    {
                        IPCB_Pad pad = prim as IPCB_Pad;
                        var line = string.Format("pad {0} {1}", pad.GetState_PinDescriptorString(), pad.GetState_UniqueId());
                        writer.WriteLine(line);
                    }

                    prim = boardIter.NextPCBObject();
                }
            }
            finally
            {
                writer.Close();

                ownerBoard.BoardIterator_Destroy(ref boardIter);
            }

        }

        /// <summary>
        /// Get IPCB_Net object from IPCB_Board object by the specialized net name 
        /// </summary>
        /// <param name="ownerBoard">IPCB_Board to owner it</param>
        /// <param name="netName">net name to get</param>
        /// <returns>IPCB_Net object to return</returns>
        private static IPCB_Net GetPcbNetByName(IPCB_Board ownerBoard, string netName)
        {
            // Returns the first net whose name equals netName, or null when the board is null or
            // no net matches. Returning from inside the try still runs the finally block that
            // destroys the iterator.
            if (ownerBoard != null)
            {
                IPCB_BoardIterator iter = ownerBoard.BoardIterator_Create();
                try
                {
                    iter.AddFilter_ObjectSet(new TObjectSet(new TObjectId[] { TObjectId.eNetObject }));
                    iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                    iter.AddFilter_Method(TIterationMethod.eProcessAll);

                    IPCB_Primitive prim = iter.FirstPCBObject();
                    while (prim != null)
                    {
                        IPCB_Net net = prim as IPCB_Net;
                        if (net.GetState_Name() == netName)
                        {
                            return net;
                        }

                        prim = iter.NextPCBObject();
                    }
                }
                finally
                {
                    ownerBoard.BoardIterator_Destroy(ref iter);
                }
            }

            return null;
        }

        /// <summary>
        /// Get IPCB_Component objects from the IPCB_Board object by the specialized component designator
        /// </summary>
        /// <param name="ownerBoard">IPCB_Board to owner it</param>
        /// <param name="designator">designator to get</param>
        /// <returns>IPCB_Component objects</returns>
        private static IEnumerable<IPCB_Component> GetPcbComponentByDesignator(IPCB_Board ownerBoard, string designator)
        {
            // Matches on the text of the component's name object, exactly. Every matching
            // component is kept because designators may repeat, and a null board gives an empty
            // list.
            List<IPCB_Component> comps = new List<IPCB_Component>();

            if (ownerBoard != null)
            {
                IPCB_BoardIterator iter = ownerBoard.BoardIterator_Create();
                try
                {
                    iter.AddFilter_ObjectSet(new TObjectSet(new TObjectId[] { TObjectId.eComponentObject }));
                    iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                    iter.AddFilter_Method(TIterationMethod.eProcessAll);

                    IPCB_Primitive prim = iter.FirstPCBObject();
                    while (prim != null)
                    {
                        IPCB_Component comp = prim as IPCB_Component;
                        if(comp != null)
                        {
                            if(comp.GetState_Name().GetState_Text() == designator)
                            {
                                comps.Add(comp);
                            }
                        }
                        prim = iter.NextPCBObject();
                    }
                }
                finally
                {
                    ownerBoard.BoardIterator_Destroy(ref iter);
                }
            }

            return comps;
        }

        /// <summary>
        /// Duplicate pad from the source pad
        /// </summary>
        /// <param name="sourcePad">source pad to be duplicated</param>
        /// <param name="xoffset">offset to original X location</param>
        /// <param name="yoffset">offset to original Y location</param>
        /// <returns>duplicated IPCB_Pad object</returns>
        public static IPCB_Pad DuplicatePad(IPCB_Pad sourcePad, int xoffset, int yoffset)
        {
            // Builds a new, unattached pad from the PCB server factory. It is not placed on a
            // board or component here, and its net is not copied, so callers attach it and set the
            // net themselves.
            IPCB_Pad targetPad = PCB.GlobalVars.PCBServer.PCBObjectFactory(TObjectId.ePadObject,
                TDimensionKind.eNoDimension,
                TObjectCreationMode.eCreate_Default) as IPCB_Pad;

            // Only the position is shifted. For example, a source pad at (5000, 2000) with offsets
            // (1000, 0) gives a copy at (6000, 2000) with the same rotation, name and hole
            // settings.
            targetPad.SetState_XLocation(sourcePad.GetState_XLocation() + xoffset);
            targetPad.SetState_YLocation(sourcePad.GetState_YLocation() + yoffset);
            targetPad.SetState_Rotation(sourcePad.GetState_Rotation());
            targetPad.SetState_Name(sourcePad.GetState_Name());
            targetPad.SetState_HoleRotation(sourcePad.GetState_HoleRotation());

            targetPad.SetState_HoleSize(sourcePad.GetState_HoleSize());
            targetPad.SetState_HoleType(sourcePad.GetState_HoleType());
            targetPad.SetState_DrillType(sourcePad.GetState_DrillType());
            targetPad.SetState_HoleWidth(sourcePad.GetState_HoleWidth());

            targetPad.SetState_Layer(sourcePad.GetState_Layer());

            // Shape and X/Y size are copied for each layer the source pad defines, so a pad with
            // different shapes on different layers keeps them. When First() returns false, no
            // per-layer data is copied.
            IPCB_LayerIterator iter = sourcePad.DefinitionLayerIterator();
            if (iter.First())
            {
                do
                {
                    targetPad.SetState_StackShapeOnLayer(iter.Layer(), sourcePad.GetState_StackShapeOnLayer(iter.Layer()));
                    targetPad.SetState_XStackSizeOnLayer(iter.Layer(), sourcePad.GetState_XStackSizeOnLayer(iter.Layer()));
                    targetPad.SetState_YStackSizeOnLayer(iter.Layer(), sourcePad.GetState_YStackSizeOnLayer(iter.Layer()));

                } while (iter.Next());
            }

            return targetPad;
        }

        /// <summary>
        /// Maps the n-th copy of a pad to an offset so copies do not sit on top of each other.
        /// Copies go round eight directions (+x, +y, -x, -y, then the four diagonals), and each
        /// full round of eight moves one step of u further out. Zero or a negative n gives (0, 0).
        /// </summary>
        private static void GetOffsetByDuplicateCount(int n, out int xoffset, out int yoffset)
        {
            xoffset = 0;
            yoffset = 0;
            if (n > 0)
            {
                int u = 1000;
                // m counts completed rounds and k picks the direction. For example, n = 1 gives m
                // = 0, k = 0 and (1000, 0); n = 6 gives k = 5 and (-1000, 1000); n = 9 starts the
                // second round with (2000, 0).
                int m = (n - 1) / 8;
                int k = (n - 1) % 8;
                switch (k)
                {
                    case 0:
                        xoffset = (m + 1) * u;
                        yoffset = 0;
                        break;
                    case 1:
                        xoffset = 0;
                        yoffset = (m + 1) * u;
                        break;
                    case 2:
                        xoffset = -(m + 1) * u;
                        yoffset = 0;
                        break;
                    case 3:
                        xoffset = 0;
                        yoffset = -(m + 1) * u;
                        break;
                    case 4:
                        xoffset = (m + 1) * u;
                        yoffset = (m + 1) * u;
                        break;
                    case 5:
                        xoffset = -(m + 1) * u;
                        yoffset = (m + 1) * u;
                        break;
                    case 6:
                        xoffset = -(m + 1) * u;
                        yoffset = -(m + 1) * u;
                        break;
                    case 7:
                        xoffset = (m + 1) * u;
                        yoffset = -(m + 1) * u;
                        break;
                }
            }
        }

        /// <summary>
        /// For each pin model that needs one, builds a virtual component from offset copies of the
        /// model's selected power pins followed by its selected reference pins. The pads are
        /// numbered 1, 2, 3 in that order, and each copy takes the net of the board pad it was
        /// matched to. padCopysMap belongs to the caller and counts copies per board pad across
        /// calls, so a pad reused by several virtual components gets a new offset each time.
        /// </summary>
        public static void GenerateVirtualCompnentsInBoard(IPCB_Board owerBoard,
            Dictionary<IPCB_Pad, int> padCopysMap,
            IEnumerable<CompPinModel> pinModels, List<IPCB_Component> result)
        {
            if (owerBoard == null)
            {
                return;
            }

            foreach (CompPinModel pinModel in pinModels)
            {
                if (pinModel.NeedVirtrualComponent())
                {
                    IPCB_Component virtualComp = PCB.GlobalVars.PCBServer.PCBObjectFactory(TObjectId.eComponentObject,
                        TDimensionKind.eNoDimension,TObjectCreationMode.eCreate_Default) as IPCB_Component;

                    // The designator and the footprint pattern name both come from
                    // VirtualCompName, and the comment is the passive value text followed by "R".
                    virtualComp.GetState_Name().SetState_Text(pinModel.VirtualCompName);
                    virtualComp.GetState_Comment().SetState_Text(pinModel.GetPassiveValue().ToString() + "R");
                    virtualComp.SetState_Pattern(pinModel.VirtualCompName);
                    virtualComp.SetState_Board(owerBoard);

                    // first records whether the component has taken its position from a cloned pad
                    // yet. Only the first matched power pin sets it, so a model with no power pins
                    // leaves the component at its default location and layer.
                    bool first = false;
                    int cntPad = 1;
                    foreach (PinObject powerPin in pinModel.SelectedPowerPins)
                    {
                        IPCB_Pad pad = GetMatchedPcbPad(owerBoard, powerPin);
                        if (pad != null)
                        {
                            // The count is raised before the offset is computed, so the first copy
                            // of any pad gets count 1 and is shifted by (1000, 0) instead of
                            // landing on the original.
                            if (!padCopysMap.ContainsKey(pad))
                            {
                                padCopysMap.Add(pad, 1);
                            }
                            else
                            {
                                padCopysMap[pad] += 1;
                            }

                            int xoffset = 0; 
                            int yoffset = 0;
                            // The offset depends only on how many copies of this board pad exist
                            // so far, not on the pin's place in the component.
                            GetOffsetByDuplicateCount(padCopysMap[pad], out xoffset, out yoffset);

                            IPCB_Pad cloned = DuplicatePad(pad, xoffset, yoffset);
                            // The pad name is a running count across power and reference pins, so
                            // power pins always get the lowest numbers.
                            cloned.SetState_Name(cntPad.ToString());
                            if (!first)
                            {
                                virtualComp.SetState_XLocation(cloned.GetState_XLocation());
                                virtualComp.SetState_YLocation(cloned.GetState_YLocation());

                                //有些电源管脚不在top layer或者bottom layer，则默认直接放虚拟器件到top layer
                                if (cloned.GetState_Layer() == TV6_Layer.eTopLayer ||
                                    cloned.GetState_Layer() == TV6_Layer.eBottomLayer)
                                {
                                    virtualComp.SetState_Layer(cloned.GetState_Layer());
                                }

                                first = true;
                            }

                            // The copy takes the net of the matched board pad, which puts the
                            // virtual pad on the same net as the pin it was copied from.
                            cloned.SetState_Net(pad.GetState_Net());
                            virtualComp.AddPCBObject(cloned);

                            cntPad++;
                        }
                        else
                        {
                            // A pin with no matching board pad aborts the whole call. The
                            // component under construction is never added to result or to the
                            // board, while components finished earlier stay in both.
                            throw new Exception("Error : Can not found : " + powerPin.Descriptor);
                        }
                    }

                    foreach (PinObject refPin in pinModel.SelectedRefPins)
                    {
                        // Reference pins are matched on the board only to pick the copy counter
                        // and the net. The pad geometry is cloned from the pad object the
                        // PinObject already holds in PcbPad.
                        IPCB_Pad pad = GetMatchedPcbPad(owerBoard, refPin);
                        if (pad != null)
                        {
                            if (!padCopysMap.ContainsKey(pad))
                            {
                                padCopysMap.Add(pad, 1);
                            }
                            else
                            {
                                padCopysMap[pad] += 1;
                            }

                            int xoffset = 0;
                            int yoffset = 0;
                            GetOffsetByDuplicateCount(padCopysMap[pad], out xoffset, out yoffset);

                            IPCB_Pad cloned = DuplicatePad(refPin.PcbPad, xoffset, yoffset);
                            cloned.SetState_Name(cntPad.ToString());

                            virtualComp.AddPCBObject(cloned);

                            cloned.SetState_Net(pad.GetState_Net());

                            cntPad++;
                        }
                        else
                        {
                            throw new Exception("Error : Can not found : " + refPin.Descriptor);
                        }
                    }

                    // The component is appended to result and then added to the board, only after
                    // all of its pads were cloned without error.
                    result.Add(virtualComp);
                    owerBoard.AddPCBObject(virtualComp);
                }
            }
        }


        /// <summary>
        /// Renames nets and component designators that contain characters StringUtils treats as
        /// invalid, and strips such characters from component comments. A new name is the cleaned
        /// name with the object's unique id appended, so two names that clean to the same text
        /// still differ. The returned map goes from original name to new name and is shared by nets
        /// and components, so a later object with an original name already seen reuses the recorded
        /// new name.
        /// </summary>
        public static Dictionary<string, string> CorrectInvalidCharsInBoard(IPCB_Board ownerBoard)
        {
            Dictionary<string, string> affectedNames = new Dictionary<string, string>();
            if (ownerBoard == null)
            {
                return affectedNames;
            }

            IPCB_BoardIterator boardIter = ownerBoard.BoardIterator_Create();
            try
            {
                TObjectSet objset = new TObjectSet();
                objset.Add(TObjectId.eComponentObject);
                objset.Add(TObjectId.eNetObject);
                boardIter.AddFilter_ObjectSet(objset);
                boardIter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                boardIter.AddFilter_Method(TIterationMethod.eProcessAll);

                IPCB_Primitive prim = boardIter.FirstPCBObject();
                // Nets and components come through one pass because both kinds are in the object
                // set; the object id decides which branch handles each primitive.
                while (prim != null)
                {
                    if (prim.GetState_ObjectID() == TObjectId.eNetObject)
                    {
                        IPCB_Net net = prim as IPCB_Net;
                        if (net != null)
                        {
                            string netName = net.GetState_Name();
                            if (StringUtils.HasInvalidChars(netName))
                            {
                                string newName = netName;
                                if (!affectedNames.ContainsKey(netName))
                                {
                                    // A first occurrence gets ReplaceInvalidChars(name) followed
                                    // by the net's unique id, and the pair is stored in the
                                    // returned map.
                                    newName = StringUtils.ReplaceInvalidChars(netName) + net.GetState_UniqueId();
                                    affectedNames.Add(netName, newName);
                                }
                                else
                                {
                                    // A repeated original name gets the same new name, which
                                    // carries the unique id of the first object that had it.
                                    newName = affectedNames[netName];
                                }

                                net.SetState_Name(newName);
                            }
                        }
                    }
                    else if (prim.GetState_ObjectID() == TObjectId.eComponentObject)
                    {
                        IPCB_Component comp = prim as IPCB_Component;
                        if (comp != null)
                        {
                            string designator = comp.GetState_Name().GetState_Text();
                            if (StringUtils.HasInvalidChars(designator))
                            {
                                string newName = designator;
                                if (!affectedNames.ContainsKey(designator))
                                {
                                    newName = StringUtils.ReplaceInvalidChars(designator) + comp.GetState_UniqueId();
                                    affectedNames.Add(designator, newName);
                                }
                                else
                                {
                                    newName = affectedNames[designator];
                                }

                                comp.GetState_Name().SetState_Text(newName);
                            }

                            //去除器件属性里comment内的异常字符
                            string comment = comp.GetState_Comment().GetState_Text();
                            // Comments are cleaned without a unique id suffix and are not recorded
                            // in the returned map.
                            if (StringUtils.HasInvalidChars(comment))
                            {
                                string newComment = StringUtils.ReplaceInvalidChars(comment);
                                comp.GetState_Comment().SetState_Text(newComment);
                            }
                        }
                    }

                    prim = boardIter.NextPCBObject();
                }
            }
            finally
            {
                ownerBoard.BoardIterator_Destroy(ref boardIter);   
            }

            return affectedNames;
        }

        /// <summary>
        /// Finds pads of one component that share a name and renames each to its unique id followed
        /// by its 1-based position in its group; pads with unique names are left alone. For
        /// example, two pads named "1" with ids A and B become "A1" and "B2". Each rename goes into
        /// the shared result map keyed by unique id; if that id is already there, the first entry
        /// is kept and a warning is traced.
        /// </summary>
        private static void CorrectDuplicatePinNumberInComponent(IPCB_Component component, Dictionary<string, string> result)
        {
            // The group iterator walks only the primitives owned by this component, so pads of
            // different components are never grouped together. The iterator is destroyed in the
            // finally block.
            IPCB_GroupIterator iter = component.GroupIterator_Create();
            try
            {
                List<IPCB_Pad> pads = new List<IPCB_Pad>();

                IPCB_Primitive prim = iter.FirstPCBObject();
                while (prim != null)
                {
                    TObjectId objId = prim.GetState_ObjectID();
                    if (objId == TObjectId.ePadObject)
                    {
                        IPCB_Pad pad = prim as IPCB_Pad;
                        if (pad != null)
                        {
                            pads.Add(pad);
                        }
                    }

                    prim = iter.NextPCBObject();
                }

                //找出重名的，且重名项大于1个的pad
                var dups = from pad in pads
                           group pad by pad.GetState_Name() into g
                           where g.Count() > 1
                           select g;

                // The grouping is built in full when this loop starts, so renaming pads inside the
                // loop does not reshuffle the groups.
                foreach (var dup in dups)
                {
                    int i = 1;
                    foreach (var pad in dup)
                    {
                        string uniqueid = pad.GetState_UniqueId();
                        string oldname = pad.GetState_PinDescriptorString();
                        // i restarts at 1 for every group, so the number only separates pads
                        // within a group, and the unique id prefix separates pads of different
                        // groups.
                        string newname = uniqueid + i.ToString();
                        pad.SetState_Name(newname);

                        // The descriptor is read again after the rename, so the trace line shows
                        // the old and new full descriptors side by side.
                        Trace.TraceInformation("Pin {0} is renamed to {1}", oldname, pad.GetState_PinDescriptorString());

                        if (!result.ContainsKey(uniqueid))
                        {
                            result.Add(uniqueid, newname);
                        }
                        else
                        {
                            Trace.TraceWarning("Pin {0} has duplicate uniqueid {1}", oldname,uniqueid);
                        }

                        ++i;
                    }
                }


            }
            finally
            {
                component.GroupIterator_Destroy(ref iter);   
            }
        }

         

        /// <summary>
        /// Correct the duplicate pin number in board and provide dictionary to look up from old number to new one.
        /// We call this method to identify the static component if it contains duplicate pin number. 
        /// 
        /// PCB中允许有重复的pin number，见STM32X376RG设计器件。
        /// 在读取器件pin时会比较sourceuniqueid和uniqueid，重名pin导致无法单纯用uniqueid确定唯一一个焊盘。
        /// 故修改pin的名称为uniqueid+序号；同时记录修改前后名称到返回的字典中，供pcb camelot文件更新map显示时查询。
        /// 
        /// </summary>
        /// <param name="ownerBoard">owerboard to work on</param>
        /// <returns>dictionary of uniqueid versus new pin name</returns>
        public static Dictionary<string, string> CorrectDuplicatePinNumberInBoard(IPCB_Board ownerBoard)
        {
            // result is one map for the whole board, filled by each component in turn. If a unique
            // id appears in two components, the first component's new name is the one kept.
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (ownerBoard == null)
            {
                return result;
            }

            IPCB_BoardIterator boardIter = ownerBoard.BoardIterator_Create();
            try
            {
                TObjectSet objset = new TObjectSet();
                objset.Add(TObjectId.eComponentObject);
                boardIter.AddFilter_ObjectSet(objset);
                boardIter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                boardIter.AddFilter_Method(TIterationMethod.eProcessAll);

                IPCB_Primitive prim = boardIter.FirstPCBObject();
                while (prim != null)
                {
                    if (prim.GetState_ObjectID() == TObjectId.eComponentObject)
                    {
                        IPCB_Component comp = prim as IPCB_Component;
                        if (comp != null)
                        {
                            CorrectDuplicatePinNumberInComponent(comp, result);
                        }
                    }

                    prim = boardIter.NextPCBObject();
                }
            }
            finally
            {
                ownerBoard.BoardIterator_Destroy(ref boardIter);   
            }

            return result;
        }


        #endregion 

        #region IADManager Members

        /// <summary>
        /// Returns the host's extensions folder path, or an empty string when there is no client or
        /// client API.
        /// </summary>
        String IADManager.GetExtensionsFolder()
        {
            IClient client = DXP.GlobalVars.Client;    
            if(client == null)
            {
                return "";
            }

            IClientAPI_Interface api = client.GetClientAPI();
            if(api == null)
            {
                return "";
            }

            return api.SpecialFolder_MelnotroExtensions();
        }
        

        /// <summary>
        /// Get current opened board from Melnotro Designer
        /// </summary>
        /// <returns>IPCB_Board object if current opened board is a pcb file; otherwise null.</returns>
        public IPCB_Board GetCurrentBoard()
        {
            // Returns null when the PCB server is unavailable; otherwise it returns whatever the
            // server reports as the current board, which is null when the focused document is not
            // a PCB.
            IPCB_ServerInterface server = PCB.GlobalVars.PCBServer;
            if(server == null)
            {
                return null;
            }

            return server.GetCurrentPCBBoard();
        }

        /// <summary>
        /// Get the net list from IPCB_Board object
        /// </summary>
        /// <param name="pcbBoard">IPCB_Board object to own this net</param>
        /// <returns>NetObject collection</returns>
        List<NetObject> IADManager.GetNetList(IPCB_Board pcbBoard)
        {
            // Wraps each board net in a NetObject named after the net, which then copies its state
            // from that net. A null board gives an empty list.
            List<NetObject> nets = new List<NetObject>();
            if (pcbBoard != null)
            {
                IPCB_BoardIterator iter = pcbBoard.BoardIterator_Create();
                try
                {
                    iter.AddFilter_ObjectSet(new TObjectSet(new TObjectId[] { TObjectId.eNetObject }));
                    iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                    iter.AddFilter_Method(TIterationMethod.eProcessAll);

                    IPCB_Primitive prim = iter.FirstPCBObject();
                    while (prim != null)
                    {
                        IPCB_Net net = prim as IPCB_Net;
                        NetObject newNet = new NetObject(net.GetState_Name());
                        newNet.SetState_FromNet(net);

                        nets.Add(newNet);

                        prim = iter.NextPCBObject();
                    }
                }
                finally
                {
                    pcbBoard.BoardIterator_Destroy(ref iter);
                }
            }

            return nets;
        }

        /// <summary>
        /// Get IComponent object from the IComponentMappings object with the specialized IComponent's designator
        /// </summary> 
        private IComponent GetSchComponentFromId(IComponentMappings compMapping, String componentDesignator)
        {
            // Walks the matched source/target component pairs and returns the source of the first
            // pair whose target has the given physical designator. It returns null if the mapping
            // is null or nothing matches.
            if (compMapping == null)
            {
                return null;
            }

            for (int i = 0; i < compMapping.DM_MatchedComponentCount(); i++)
            {
                IComponent source = compMapping.DM_MatchedSourceComponent(i);
                IComponent target = compMapping.DM_MatchedTargetComponent(i);
                if (target.DM_PhysicalDesignator() == componentDesignator)
                {
                    return source;
                }
            }

            return null;
        }


  
        /// <summary>
        /// Get the component list from IPCB_Board object
        /// </summary>
        /// <param name="pcbBoard">IPCB_Board object to own this net</param>
        /// <returns>ComponentObject collection</returns>
        List<ComponentObject> IADManager.GetComponentList(IPCB_Board pcbBoard)
        {
            // Builds a ComponentObject for each board component with a non-empty designator,
            // turning a null comment into an empty string. It then writes a hint for each object
            // with a positive Resistance; for example, a Value of "10k" with Resistance 10000
            // gives "10k ==> 10000".
            List<ComponentObject> compList = new List<ComponentObject>();
            if (pcbBoard != null)
            {
                IPCB_BoardIterator iter = pcbBoard.BoardIterator_Create();
                try
                {
                    iter.AddFilter_ObjectSet(new TObjectSet(new TObjectId[] { TObjectId.eComponentObject }));
                    iter.AddFilter_LayerSet(PCBConstant.V6AllLayersSet);
                    iter.AddFilter_Method(TIterationMethod.eProcessAll);

                    IPCB_Primitive prim = iter.FirstPCBObject();
                    while (prim != null)
                    {
                        IPCB_Component comp = prim as IPCB_Component;
                        string designator = comp.GetState_Name().GetState_Text();
                        string comment = comp.GetState_Comment().GetState_Text();

                        // Components without a designator are skipped, so they never appear in the
                        // returned list.
                        if(!string.IsNullOrEmpty(designator))
                        {
                            if(string.IsNullOrEmpty(comment))
                            {
                                comment = "";
                            }

                            ComponentObject newComp = new ComponentObject(designator, comp.GetState_SourceDescription(), comment);
                            newComp.SetState_FromPcbComponent(comp);

                            compList.Add(newComp);
                        }
                        

                        prim = iter.NextPCBObject();
                    }

                    // The hint pass runs after the list is complete and only reads it. The
                    // document argument is the board file name without its folder.
                    foreach(ComponentObject compObj in compList)
                    {
                        if(compObj.Resistance > 0.0)
                        {
                            string msg = string.Format("{0} ==> {1}", compObj.Value, compObj.Resistance);
                            this.OutputMessage(Path.GetFileName(pcbBoard.GetState_FileName()), MessageClass.eMessage_Hint, msg);
                        }
                    }
                }
                finally
                {
                    pcbBoard.BoardIterator_Destroy(ref iter);
                }
            }

            return compList;
        }

        /// <summary>
        /// Get current opened workspace handle
        /// </summary>
        /// <returns>IWorkspace object if exists;otherwise null.</returns>
        private IWorkspace GetWorkSpace()
        {
            // Returns null when there is no client; otherwise it returns the workspace the client
            // reports, which may itself be null.
            IClient client = DXP.GlobalVars.Client;
            if (client == null)
            {
                return null;
            }

            return client.GetDXPWorkspace();
        }

        /// <summary>
        /// Get current opened project object
        /// </summary>
        /// <returns>Project object if exists;otherwise null.</returns>
        public IProject GetCurrentProject()
        {
            // Returns the workspace's focused project, or null when the client or the workspace is
            // missing.
            IClient client = DXP.GlobalVars.Client;
            if(client == null)
            {
                return null;
            }

            IWorkspace workspace = client.GetDXPWorkspace();
            if(workspace == null)
            {
                return null;
            }

            return workspace.DM_FocusedProject();
        }

        /// <summary>
        /// Open the document in Melnotro Designer environment
        /// </summary>
        /// <param name="kind">kind or type of the document, e.g.: PCBImplementation, SCHLibrary</param>
        /// <param name="path">path or url of the document</param>
        /// <returns></returns>
        public IServerDocument OpenDocument(String kind, String path)
        {
            // Passes kind and path straight to the host client and returns the document it opens.
            return DXP.GlobalVars.Client.OpenDocument(kind, path);
        }

        /// <summary>
        /// Closes the given document through the host client.
        /// </summary>
        public void CloseDocument(IServerDocument serverDocument)
        {
            DXP.GlobalVars.Client.CloseDocument(serverDocument);
        }

        /// <summary>
        /// Get the Registered View Configuration File used by AD.
        /// </summary>
        /// <returns></returns>
        public string GetViewConfigFile()
        {
            // Builds the path of the registered view configuration file by appending a fixed
            // relative path, with backslash separators, to the host's application data folder. It
            // returns an empty string when there is no client or client API.
            IClient client = DXP.GlobalVars.Client;
            if(client == null)
            {
                return "";
            }

            IClientAPI_Interface api = client.GetClientAPI();
            if(api == null)
            {
                return "";
            }

            return api.SpecialFolder_MelnotroApplicationData() + "\\ViewConfigurations\\RegisteredViewConfigurations.ini";
        }

        /// <summary>
        /// Show the Melnotro Designer message panel
        /// </summary>
        public void ShowMessagePanel()
        {
            // Brings up the host message view so lines written through OutputMessage become
            // visible. It does nothing when the client or workspace is missing.
            IClient client = DXP.GlobalVars.Client;
            if (client == null)
            {
                return;
            }

            IWorkspace workspace = client.GetDXPWorkspace();
            if (workspace == null)
            {
                return;
            }

            workspace.DM_ShowMessageView();
        }

        /// <summary>
        /// Output log message to Melnotro Designer message panel
        /// </summary>
        /// <param name="documentString">因Altium Designer 2013 release版开始datamanager不再支持添加消息报告，documentString参数已无意义</param>
        /// <param name="messageClass">消息类型</param>
        /// <param name="message">消息内容</param>
        public void OutputMessage(string documentString, MessageClass messageClass, string message)
        {
            // Interface entry point for logging. It forwards to the static helper, which static
            // code in this class also calls, so both paths format messages the same way.
            ADManager.OutputMessageInternal(documentString, messageClass, message);
        }

        /// <summary>
        /// Return document opened in Melnotro Designer by the string path,returns null if not exists.
        /// </summary>
        public IServerDocument GetDocumentByPath(String path)
        {
            // Asks the host client for the document already open at path.
            IClient client = DXP.GlobalVars.Client;

            return client.GetDocumentByPath(path);
        }

        /// <summary>
        /// Run specialized command to Melnotro Designer
        /// </summary>
        public void RunADCommand(string command, string args)
        {
            // Sends the command and its arguments through the message router to the module behind
            // the current view. When there is no current view, nothing is sent.
            IClient client = DXP.GlobalVars.Client;

            IServerDocumentView view = client.GetCurrentView();
            if (view != null)
            {
                DXP.Utils.MessageRouterSendCommandToModule(command, args, view);
            }
        }

        /// <summary>
        /// Check if the project is free project 
        /// </summary>
        public bool IsFreeDocumentProject(IProject project)
        {
            // A project counts as the free documents project only if it is the same object the
            // workspace returns for that role, since interface operands compare by reference.
            // Without a workspace the answer is false.
            IWorkspace workspace = GetWorkSpace();
            if (workspace != null)
            {
                return workspace.DM_FreeDocumentsProject() == project;
            }

            return false;
        }

        #endregion
    }
}
