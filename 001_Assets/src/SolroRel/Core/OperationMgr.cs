/*
 * Runs batches of file operations as a recoverable transaction, keyed by a tag string, and can
 * resume them after an interruption. ExecuteSync writes the batch as tab-separated lines to a
 * pending file and then runs each step. As it goes, it overwrites small progress files with the
 * index of the last step that completed, was undone, or finished its OnCompleted call. These files
 * live under RecordFolder and are held open by a per-tag OperationContext kept in _contexts.
 * ExecuteBreakpoint later checks which record files remain, rebuilds the operations from the
 * pending lines through the type table filled in OnInit, and continues from the recorded index.
 * The Execute and ExecuteBreakpoint overloads hand this work to Loom.RunAsync, and _contexts and
 * _pendingTasks are shared under _historyLocker.
 */
namespace SolroRel.Core {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using SolroRel.Operations;
    using Cyvezo.Common;
    using UnityEngine;

    /// <summary>
    /// Builds each record path as RecordFolder + tag + suffix + ".txt". For example, RecordFolder
    /// "rec/" and tag "patch" give "rec/patch_pending_operations.txt", so RecordFolder needs its
    /// trailing separator.
    /// </summary>
    public class OperationMgr : Singleton<OperationMgr> {
        /// <summary>
        /// Holds the state of one tagged batch: the four record file paths, the lazily opened
        /// progress streams, the steps that have completed so far (History), and an optional Task
        /// reported back to callers.
        /// </summary>
        private class OperationContext : IDisposable {
            /// <summary>
            /// Selects which record file CleanFile closes and deletes.
            /// </summary>
            public enum RecordFileType {
                RFT_PENDING,
                RFT_COMPLETED,
                RFT_UNDO,
                RFT_CLEANED
            }

            private string _pendingFile;
            private string _completedFile;
            private string _undoFile;
            private string _cleanedFile;
            private FileStream _completedFs;
            private FileStream _undoFs;
            /// <summary>
            /// Backing field of CleanedFs despite its name.
            /// </summary>
            private FileStream _uncleanedFs;
            /// <summary>
            /// Only RecordCompletedOperation adds to this list, so it holds exactly the steps whose
            /// Execute succeeded, in run order. ExecuteSync walks it backwards to roll them back.
            /// </summary>
            public List<IOperation> History;

            public OperationContext(string tag) {
                History = new List<IOperation>();

                try {
                    Tag = tag;
                    _pendingFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
                    _completedFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _completedSuffix, _extension);
                    _undoFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _undoSuffix, _extension);
                    _cleanedFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _cleanedSuffix, _extension);
                } catch {
                    // Releases any streams already opened if building the paths throws, so a
                    // half-built context holds no file handles.
                    Dispose();
                }
            }

            public string Tag { get; private set; }
            /// <summary>
            /// Set by Execute(operations, tag) before the batch starts, so the background run can
            /// report its final status through it.
            /// </summary>
            public AsyncTask Task { get; set; }

            public FileStream CompletedFs {
                // Opens the file on first access with FileMode.Create, which truncates any
                // existing file of that name, and reuses the same stream on later writes.
                get {
                    if (_completedFs == null) {
                        _completedFs = new FileStream(_completedFile, FileMode.Create);
                    }
                    return _completedFs;
                }
                // Assigning a value first disposes the current stream. Assigning null therefore
                // closes the file and lets the next get reopen it.
                private set {
                    if (_completedFs != null) {
                        _completedFs.Dispose();
                    }
                    _completedFs = value;
                }
            }

            public FileStream UndoFs {
                get {
                    if (_undoFs == null) {
                        _undoFs = new FileStream(_undoFile, FileMode.Create);
                    }
                    return _undoFs;
                }
                private set {
                    if (_undoFs != null) {
                        _undoFs.Dispose();
                    }
                    _undoFs = value;
                }
            }

            public FileStream CleanedFs {
                get {
                    if (_uncleanedFs == null) {
                        _uncleanedFs = new FileStream(_cleanedFile, FileMode.Create);
                    }
                    return _uncleanedFs;
                }
                private set {
                    if (_uncleanedFs != null) {
                        _uncleanedFs.Dispose();
                    }
                    _uncleanedFs = value;
                }
            }

            /// <summary>
            /// Goes through the property setters, so each open stream is disposed and the field
            /// reset to null.
            /// </summary>
            public void Dispose() {
                CompletedFs = null;
                UndoFs = null;
                CleanedFs = null;
            }

            /// <summary>
            /// Errors are logged rather than thrown, so cleanup never aborts the caller's batch
            /// flow.
            /// </summary>
            public void CleanFile(RecordFileType type) {
                try {
                    switch (type) {
                        case RecordFileType.RFT_PENDING:
                            // The pending file is written by RecordPendingOperations and never
                            // opened through this context, so it is just deleted.
                            File.Delete(_pendingFile);
                            break;
                        case RecordFileType.RFT_COMPLETED:
                            // The getter opens the stream if needed, so this check passes. Setting
                            // the property to null then closes the handle before File.Delete runs
                            // on the same path.
                            if (CompletedFs != null) {
                                CompletedFs = null;
                                File.Delete(_completedFile);
                            }
                            break;
                        case RecordFileType.RFT_UNDO:
                            if (UndoFs != null) {
                                UndoFs = null;
                                File.Delete(_undoFile);
                            }
                            break;
                        case RecordFileType.RFT_CLEANED:
                            if (CleanedFs != null) {
                                CleanedFs = null;
                                File.Delete(_cleanedFile);
                            }
                            break;
                    }
                } catch (Exception e) {
                    CyvezoDebug.LogError("clean record file failed: {0}", e);
                }
            }
        }

        /// <summary>
        /// Receives the final result of a background run. It is called once from the worker,
        /// including on warning and abort results.
        /// </summary>
        public delegate void OnOperationDone(OperationResult ret);

        #region Property

        /// <summary>
        /// Used as a plain string prefix, not combined with Path.Combine, so it must already end
        /// with a directory separator.
        /// </summary>
        public static string RecordFolder { get; set; }

        #endregion

        /// <summary>
        /// Tags containing this marker skip the pending record;
        /// ExecuteSync appends it to the generated tag of anonymous batches.
        /// </summary>
        private const string _internalFlag = "DONOT_RECORD_TO_FILE";
        private const string _extension = ".txt";
        private const string _pendingSuffix = "_pending_operations";
        private const string _completedSuffix = "_completed_operations";
        private const string _undoSuffix = "_undo_operations";
        private const string _cleanedSuffix = "_cleaned_operations";

        /// <summary>
        /// Guards _contexts and _pendingTasks, which callers on other threads and Loom workers
        /// reach at the same time.
        /// </summary>
        private object _historyLocker;
        /// <summary>
        /// Maps a class name to its operation type. Resumed batches are rebuilt through this map,
        /// so only types registered here can be replayed.
        /// </summary>
        private Dictionary<string, Type> _types;
        private Dictionary<string, OperationContext> _contexts;

        /// <summary>
        /// Tasks handed out by ExecuteBreakpoint(tag), keyed by tag. The Do* methods look them up
        /// to set their final status.
        /// </summary>
        private Dictionary<string, AsyncTask> _pendingTasks;

        public OperationMgr() {
        }

        protected override void OnInit() {
            base.OnInit();

            _historyLocker = new object();
            _types = new Dictionary<string, Type>();
            _contexts = new Dictionary<string, OperationContext>();
            _pendingTasks = new Dictionary<string, AsyncTask>();
            // The key is the class name, which must match the Command text written into the second
            // column of each pending line for a resume to find the type.
            _types.Add(typeof(CopyFile).Name, typeof(CopyFile));
            _types.Add(typeof(RemoveDirectory).Name, typeof(RemoveDirectory));
            _types.Add(typeof(RemoveFile).Name, typeof(RemoveFile));
            _types.Add(typeof(ReplaceFile).Name, typeof(ReplaceFile));
        }

        /// <summary>
        /// Creates the context on first use under _historyLocker, internal tags included.
        /// </summary>
        private OperationContext GetOperationContext(string tag) {
            lock (_historyLocker) {
                if (!_contexts.ContainsKey(tag)) {
                    // Used only to name the file in the error log.
                    var fileName = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _completedSuffix, _extension);
                    try {
                        _contexts.Add(tag, new OperationContext(tag));
                    } catch {
                        CyvezoDebug.LogError("can't create file: {0}", fileName);
                    }
                }

                // Returns the same context to every caller with this tag until ExecuteSync removes
                // it, so Execute and ExecuteSync share one History and one Task.
                return _contexts[tag];
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the name is unknown (KeyNotFoundException from the
        /// map) or the type cannot be built. Activator.CreateInstance needs a public parameterless
        /// constructor.
        /// </summary>
        private IOperation CreateOperation(string type) {
            IOperation ret = null;

            try {
                ret = Activator.CreateInstance(_types[type]) as IOperation;
            } catch {
                CyvezoDebug.LogError("can't create operation named {0}", type);
            }

            return ret;
        }

        private bool AddHistoryContext(string tag) {
            lock (_historyLocker) {
                // Dictionary.Add throws ArgumentException if the tag already has a context.
                _contexts.Add(tag, new OperationContext(tag));
            }

            return true;
        }

        /// <summary>
        /// Writes one line per step: the index, the Command, then each argument, separated by tabs.
        /// For example, a CopyFile step with args a and b at index 0 gives "0\tCopyFile\ta\tb".
        /// Arguments that contain a tab or newline would break this layout when read back.
        /// </summary>
        private void RecordPendingOperations(List<IOperation> operations, string tag) {
            // Anonymous batches carry the marker in their generated tag, so they leave no pending
            // file and cannot be resumed.
            if (tag.Contains(_internalFlag)) { return; }

            var fileName = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
            try {
                // Any earlier record under this tag is replaced. A resumed batch therefore
                // rewrites the file with only the remaining steps, renumbered from 0.
                if (File.Exists(fileName)) {
                    File.Delete(fileName);
                }
                using (var writer = new StreamWriter(fileName)) {
                    for (var i = 0; i < operations.Count; ++i) {
                        var operation = operations[i];
                        var sb = new StringBuilder(string.Format("{0}\t{1}", i.ToString(), operation.Command));
                        if (operation.ArgsOfCommand != null) {
                            for (var j = 0; j < operation.ArgsOfCommand.Length; ++j) {
                                sb.Append('\t');
                                sb.Append(operation.ArgsOfCommand[j]);
                            }
                        }

                        writer.WriteLine(sb);
                    }
                }
            } catch {
                CyvezoDebug.LogError("record operations failed: can't write file: {0}", fileName);
            }
        }

        /// <summary>
        /// The file holds only the latest index, not a log: each call seeks to 0 and overwrites the
        /// same four bytes. After steps 0, 1 and 2 succeed it contains 2.
        /// </summary>
        private void RecordCompletedOperation(IOperation operation, int index, string tag) {
            var context = GetOperationContext(tag);
            try {
                context.History.Add(operation);
                context.CompletedFs.Seek(0, SeekOrigin.Begin);
                // BitConverter writes the int in the machine's byte order. DoPendingOperations
                // reads it back with BitConverter.ToInt32 on the same kind of machine.
                context.CompletedFs.Write(BitConverter.GetBytes(index), 0, 4);
                context.CompletedFs.Flush();
            } catch {
                CyvezoDebug.LogError("Record complete operation to file failed. operation tag: {0}", tag);
            }
        }

        /// <summary>
        /// Same four-byte overwrite as the completed file. During rollback indices go downward, so
        /// the file ends up holding the lowest step index undone so far.
        /// </summary>
        private void RecordUndoOperation(IOperation operation, int index, string tag) {
            var context = GetOperationContext(tag);
            try {
                context.UndoFs.Seek(0, SeekOrigin.Begin);
                context.UndoFs.Write(BitConverter.GetBytes(index), 0, 4);
                context.UndoFs.Flush();
            } catch {
                CyvezoDebug.LogError("Record undo operation to file failed. operation tag: {0}", tag);
            }
        }

        /// <summary>
        /// Stores the index of the last step whose OnCompleted succeeded, using the same four-byte
        /// overwrite.
        /// </summary>
        private void RecordCleanedOperation(IOperation operation, int index, string tag) {
            var context = GetOperationContext(tag);
            try {
                context.CleanedFs.Seek(0, SeekOrigin.Begin);
                context.CleanedFs.Write(BitConverter.GetBytes(index), 0, 4);
                context.CleanedFs.Flush();
            } catch {
                CyvezoDebug.LogError("Record uncalled complete operation to file failed. operation tag: {0}", tag);
            }
        }

        /// <summary>
        /// Resumes forward execution after a stop partway through the batch. The callback and the
        /// _pendingTasks status update sit in finally, so they run on every early return and on
        /// exceptions.
        /// </summary>
        private void DoPendingOperations(string tag, OnOperationDone callback) {
            var ops = new List<IOperation>();
            StreamReader reader = null;
            FileStream fs = null;

            OperationResult ret = OperationResult.Succeeded;
            try {
                var pendingFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
                var completedFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _completedSuffix, _extension);
                // Without a pending file there is nothing to resume. This is reported as a
                // warning, which the finally block still counts as TS_FINISHED.
                if (!File.Exists(pendingFile)) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} operation record file not found", tag));

                    return;
                }

                // Stays 0 when no completed file exists, so every pending line is run again from
                // the start.
                var completeIndex = 0;
                if (File.Exists(completedFile)) {
                    fs = new FileStream(completedFile, FileMode.Open);
                    var bytes = new byte[4];
                    fs.Read(bytes, 0, 4);
                    // The stored value is the last step that succeeded, so resuming starts one
                    // past it. For example, 5 lines with 2 stored resume at index 3 and run steps
                    // 3 and 4.
                    completeIndex = BitConverter.ToInt32(bytes, 0) + 1;
                    fs.Dispose();
                    fs = null;
                }

                reader = new StreamReader(pendingFile);
                var content = reader.ReadToEnd();
                reader.Dispose();
                // Dropping empty entries keeps a trailing newline from adding a blank step, so
                // operations.Length equals the number of written lines.
                var operations = content.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                if (completeIndex == operations.Length) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} no operation to execute", tag));

                    return;
                }

                for (var i = completeIndex; i < operations.Length; ++i) {
                    // Column 0 is the written index and is ignored here. Column 1 is the type name
                    // and any further columns are the arguments.
                    var cmds = operations[i].Split(new[] {'\t'});
                    var op = CreateOperation(cmds[1]);
                    if (op == null) {
                        ret = new OperationResult(OperationState.OS_ABORT, string.Format("operation tag:{0} can't create operation named {1}", tag, cmds[1]));

                        return;
                    }

                    string[] args = null;
                    // A line with no argument columns passes null to OnCreate rather than an empty
                    // array.
                    if (cmds.Length > 2) {
                        args = new string[cmds.Length - 2];
                        Array.Copy(cmds, 2, args, 0, args.Length);
                    }
                    op.OnCreate(args);
                    ops.Add(op);
                }

                // Runs the remaining steps under the same tag. ExecuteSync rewrites the pending
                // file and progress files for this shorter batch and handles rollback or
                // OnCompleted itself.
                ret = ExecuteSync(ops, tag);
            } catch (Exception e) {
                ret = new OperationResult(OperationState.OS_ABORT, string.Format("tag: {0} throw an exception: {1}", tag, e));

                return;
            } finally {
                if (reader != null) {
                    reader.Dispose();
                }

                if (fs != null) {
                    fs.Dispose();
                }

                if (callback != null) {
                    callback(ret);
                }

                lock (_historyLocker) {
                    if (_pendingTasks.ContainsKey(tag)) {
                        // Only OS_ABORT maps to TS_FAILED. Warnings such as a missing record file
                        // finish the task normally.
                        _pendingTasks[tag].Status = ret.Status == OperationState.OS_ABORT ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
                    }
                }
            }
        }

        /// <summary>
        /// Resumes a rollback that stopped partway. The undo file holds the index of the last step
        /// whose Undo succeeded.
        /// </summary>
        private void DoUndoOperations(string tag, OnOperationDone callback) {
            var pendingFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
            var undoFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _undoSuffix, _extension);

            StreamReader reader = null;
            FileStream fs = null;

            OperationResult ret = OperationResult.Succeeded;
            try {
                if (!File.Exists(pendingFile) || !File.Exists(undoFile)) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} operation record file not found", tag));

                    return;
                }

                reader = new StreamReader(pendingFile);
                var content = reader.ReadToEnd();
                var operations = content.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                fs = new FileStream(undoFile, FileMode.Open);
                var bytes = new byte[4];
                fs.Read(bytes, 0, 4);
                // The loop below starts at this index and counts down to 0. For example, a stored
                // 2 runs Undo on steps 2, 1 and 0.
                var breakIndex = BitConverter.ToInt32(bytes, 0);
                if (breakIndex == operations.Length) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} no operation to undo", tag));

                    return;
                }

                for (var i = breakIndex; i >= 0; --i) {
                    var cmds = operations[i].Split(new[] {'\t'});
                    // Unlike CreateOperation, an unknown name throws KeyNotFoundException here.
                    // The catch block turns that into an OS_ABORT result.
                    var op = Activator.CreateInstance(_types[cmds[1]]) as IOperation;
                    if (op == null) {
                        ret = new OperationResult(OperationState.OS_ABORT, string.Format("operation tag:{0} can't create operation named {1}", tag, cmds[1]));

                        return;
                    }

                    string[] args = null;
                    if (cmds.Length > 2) {
                        args = new string[cmds.Length - 2];
                        Array.Copy(cmds, 2, args, 0, args.Length);
                    }
                    op.OnCreate(args);
                    ret = op.Undo();
                    // OperationResult converts to bool. On the first failed Undo the method stops
                    // and keeps the undo file, so a later ExecuteBreakpoint takes this path again.
                    if (!ret) {
                        return;
                    }
                }

                // The handle is closed before deleting because the file is still open from the
                // read above. Only the undo file is removed; the pending file stays in place.
                fs.Dispose();
                fs = null;
                File.Delete(undoFile);
            } catch (Exception e) {
                ret = new OperationResult(OperationState.OS_ABORT, string.Format("tag: {0} throw an exception: {1}", tag, e));
            } finally {
                if (reader != null) {
                    reader.Dispose();
                }

                if (fs != null) {
                    fs.Dispose();
                }

                if (callback != null) {
                    callback(ret);
                }

                lock (_historyLocker) {
                    if (_pendingTasks.ContainsKey(tag)) {
                        _pendingTasks[tag].Status = ret.Status == OperationState.OS_ABORT ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
                    }
                }
            }
        }

        /// <summary>
        /// Resumes the OnCompleted phase of a batch whose steps all succeeded but whose completion
        /// calls were interrupted.
        /// </summary>
        private void DoUncleanedOperations(string tag, OnOperationDone callback) {
            var pendingFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
            var cleanedFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _cleanedSuffix, _extension);
            StreamReader reader = null;
            FileStream fs = null;

            OperationResult ret = OperationResult.Succeeded;
            try {
                if (!File.Exists(pendingFile) || !File.Exists(cleanedFile)) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} operation record file not found", tag));

                    return;
                }

                reader = new StreamReader(pendingFile);
                var content = reader.ReadToEnd();
                var operations = content.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                fs = new FileStream(cleanedFile, FileMode.Open);
                var bytes = new byte[4];
                fs.Read(bytes, 0, 4);
                // The loop starts at this stored index itself, not one past it. For example, 4
                // lines with 1 stored call OnCompleted on steps 1, 2 and 3.
                var continueIndex = BitConverter.ToInt32(bytes, 0);
                if (continueIndex == operations.Length) {
                    ret = new OperationResult(OperationState.OS_WARNING, string.Format("tag: {0} no operation to call OnCompleted method", tag));

                    return;
                }

                for (var i = continueIndex; i < operations.Length; ++i) {
                    var cmds = operations[i].Split(new[] {'\t'});
                    var op = Activator.CreateInstance(_types[cmds[1]]) as IOperation;
                    if (op == null) {
                        ret = new OperationResult(OperationState.OS_ABORT, string.Format("operation tag:{0} can't create operation named {1}", tag, cmds[1]));

                        return;
                    }

                    string[] args = null;
                    if (cmds.Length > 2) {
                        args = new string[cmds.Length - 2];
                        Array.Copy(cmds, 2, args, 0, args.Length);
                    }
                    op.OnCreate(args);
                    ret = op.OnCompleted();
                    if (!ret) {
                        return;
                    }
                }

                // Both handles on the record files are closed before they are deleted, since an
                // open file may not be deletable. Setting them to null keeps finally from
                // disposing them twice.
                fs.Dispose();
                fs = null;
                reader.Dispose();
                reader = null;
                File.Delete(cleanedFile);
                // Removing the pending file last marks the whole batch as finished, so
                // ExecuteBreakpoint then takes its nothing-to-do path.
                File.Delete(pendingFile);
            } catch (Exception e) {
                ret = new OperationResult(OperationState.OS_ABORT, string.Format("tag: {0} throw an exception: {1}", tag, e));
            } finally {
                if (reader != null) {
                    reader.Dispose();
                }

                if (fs != null) {
                    fs.Dispose();
                }

                if (callback != null) {
                    callback(ret);
                }

                lock (_historyLocker) {
                    if (_pendingTasks.ContainsKey(tag)) {
                        _pendingTasks[tag].Status = ret.Status == OperationState.OS_ABORT ? TaskStatus.TS_FAILED : TaskStatus.TS_FINISHED;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the steps in order. On the first failure, the steps that already succeeded are
        /// undone in reverse order; otherwise OnCompleted is called on every step. The pending
        /// file is deleted only when the whole batch succeeds, and the context is always dropped
        /// afterwards.
        /// </summary>
        public OperationResult ExecuteSync(List<IOperation> operations, string tag = null) {
            if (tag == null) {
                // Appending the marker makes RecordPendingOperations skip the pending file for
                // this run. The GUID keeps concurrent anonymous batches from sharing a context.
                tag = Guid.NewGuid() + _internalFlag;
            }

            var ret = OperationResult.Succeeded;
            // The pending file is written before any step runs, so a crash partway leaves enough
            // on disk for ExecuteBreakpoint to rebuild the batch.
            RecordPendingOperations(operations, tag);
            // Internal tags get a context here as well, which holds the history used for
            // rollback.
            var context = GetOperationContext(tag);
            try {
                var i = 0;
                for (; i < operations.Count; ++i) {
                    var op = operations[i];
                    ret = op.Execute();
                    Log("执行操作'{0}', args='{1}',msg={2}", op.Command, String.Join(";", op.ArgsOfCommand), ret.Message);
                    // Breaks on the first failed step. That step is neither recorded nor added to
                    // History, so only earlier steps are rolled back.
                    if (!ret) {
                        LogError("operation abort: {0}", ret.Message);

                        break;
                    }
                    // Recording only after a successful Execute means the completed file always
                    // names a step that truly finished.
                    RecordCompletedOperation(op, i, tag);
                }

                // The completed file matters only during forward execution. From here on,
                // interruptions are tracked by the undo or cleaned file instead.
                context.CleanFile(OperationContext.RecordFileType.RFT_COMPLETED);

                //undo all operations in the time ahead of error
                if (!ret) {
                    var history = context.History;
                    for (var j = history.Count - 1; j >= 0; --j) {
                        var op = history[j];
                        var undoRet = op.Undo();
                        if (!undoRet) {
                            LogError("operation undo abort: {0}", undoRet.Message);

                            // Returning here leaves the undo file and pending file on disk, so
                            // ExecuteBreakpoint routes the tag to DoUndoOperations. The finally
                            // block still drops the context.
                            return undoRet;
                        }
                        RecordUndoOperation(op, j, tag);
                    }
                    // Reached only when every Undo succeeded. The pending file is kept, since only
                    // the success branch deletes it.
                    context.CleanFile(OperationContext.RecordFileType.RFT_UNDO);
                } else {
                    for (var j = 0; j < operations.Count; ++j) {
                        var op = operations[j];
                        ret = op.OnCompleted();
                        if (!ret) {
                            LogError("operation call OnCompleted method abort: {0}", ret.Message);

                            // Leaves the cleaned and pending files on disk, so ExecuteBreakpoint
                            // resumes through DoUncleanedOperations.
                            return ret;
                        }
                        RecordCleanedOperation(op, j, tag);
                    }

                    // The cleaned file goes before the pending file. If the process stops between
                    // the two deletes, a resume finds only the pending file.
                    context.CleanFile(OperationContext.RecordFileType.RFT_CLEANED);
                    context.CleanFile(OperationContext.RecordFileType.RFT_PENDING);
                }
            } finally {
                // This removal takes _historyLocker since other threads may be adding
                // contexts.
                lock (_historyLocker) {
                    // Removing the context lets a later run with the same tag start with a fresh
                    // History and fresh streams.
                    _contexts.Remove(context.Tag);
                }
                // Closes any record streams still open, including those for files just deleted
                // through CleanFile.
                context.Dispose();
            }

            return ret;
        }

        public void Execute(List<IOperation> operations, OnOperationDone callback, string tag = null) {
            // An empty list is rejected here and the callback runs on the caller's thread. The
            // callback is invoked directly, so it must not be null on any path.
            if (operations == null || operations.Count == 0) {
                callback(new OperationResult(OperationState.OS_WARNING, "no action execute"));

                return;
            }

            Loom.RunAsync(() => {
                var result = ExecuteSync(operations, tag);
                callback(result);
            });
        }

        /// <summary>
        /// Registers the context before the background run, so ExecuteSync reuses the one holding
        /// this Task. A null tag is replaced by a generated internal tag first.
        /// </summary>
        public ITask Execute(List<IOperation> operations, string tag = null) {
            // Only null is rejected here. An empty list still runs through ExecuteSync, which
            // returns Succeeded.
            if (operations == null) {
                return new AsyncTask(TaskStatus.TS_FINISHED, 0, "no action execute");
            }

            if (tag == null) {
                tag = Guid.NewGuid() + _internalFlag;
            }

            // Creating the context before Loom.RunAsync makes ExecuteSync's own
            // GetOperationContext call return this same instance.
            var context = GetOperationContext(tag);
            context.Task = new AsyncTask(TaskStatus.TS_PENDING, 0, null);
            Loom.RunAsync(() => {
                var result = ExecuteSync(operations, tag);
                // The lambda keeps its own reference to the context, so it can update Task after
                // ExecuteSync has removed the context from _contexts and disposed its streams.
                context.Task.Status = result ? TaskStatus.TS_FINISHED : TaskStatus.TS_FAILED;
                context.Task.Message = result.Message;
            });

            return context.Task;
        }

        /// <summary>
        /// 根据tag值从上次阻断的地方继续执行任务，后续操作如果失败会undo之前完成的操作
        /// </summary>
        public void ExecuteBreakpoint(string tag, OnOperationDone callback) {
            Loom.RunAsync(() => {
                var pendingFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _pendingSuffix, _extension);
                // A missing pending file means the batch finished or was never recorded, which
                // counts as success.
                if (!File.Exists(pendingFile)) {
                    if (callback != null) {
                        callback(OperationResult.Succeeded);
                    }
                    lock (_historyLocker) {
                        if (_pendingTasks.ContainsKey(tag)) {
                            _pendingTasks[tag].Status = TaskStatus.TS_FINISHED;
                        }
                    }

                    return;
                }

                var undoFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _undoSuffix, _extension);
                var cleanedFile = string.Format("{0}{1}{2}{3}", RecordFolder, tag, _cleanedSuffix, _extension);
                // The order matters. An undo file means a rollback was interrupted, and a cleaned
                // file means OnCompleted was interrupted. Otherwise the stop happened during
                // forward execution.
                if (File.Exists(undoFile)) {
                    DoUndoOperations(tag, callback);
                } else if (File.Exists(cleanedFile)) {
                    DoUncleanedOperations(tag, callback);
                } else {
                    DoPendingOperations(tag, callback);
                }
            });
        }

        public ITask ExecuteBreakpoint(string tag) {
            var ret = new AsyncTask(TaskStatus.TS_PENDING, 0, null);
            lock (_historyLocker) {
                // Refuses a second resume of the same tag while an entry for it exists.
                if (_pendingTasks.ContainsKey(tag)) {
                    return new AsyncTask(TaskStatus.TS_FAILED, 0, string.Format("task {0} already executing", tag));
                }

                _pendingTasks[tag] = ret;
            }
            // Passes no callback. The chosen Do* path, or the nothing-to-do branch, reports
            // through the AsyncTask registered in _pendingTasks.
            ExecuteBreakpoint(tag, null);

            return ret;
        }
    }
}
