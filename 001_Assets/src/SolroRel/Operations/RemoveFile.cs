/*
 * Removes a file by moving it to path + CopyFile.BACKUP_SUFFIX; Undo moves it back, OnCompleted
 * deletes it. A missing file is only a warning.
 */
using System;
using System.IO;

namespace SolroRel.Operations
{
    public class RemoveFile : IOperation
    {
        private string _path;

        public RemoveFile()
        {
        }

        public RemoveFile(string path)
        {
            _path = path;
        }

        public string Command
        {
            get { return GetType().Name; }
        }

        public string[] ArgsOfCommand
        {
            get { return new string[] { _path ?? string.Empty }; }
        }

        public void OnCreate(string[] args)
        {
            _path = args != null && args.Length > 0 ? args[0] : null;
        }

        public OperationResult Execute()
        {
            if (string.IsNullOrEmpty(_path) || !File.Exists(_path))
            {
                return new OperationResult(OperationState.OS_WARNING, string.Format("RemoveFile: file not found, path={0}", _path));
            }
            try
            {
                File.Move(_path, _path + CopyFile.BACKUP_SUFFIX, true);
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("RemoveFile: {0} failed: {1}", _path, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult Undo()
        {
            try
            {
                if (!string.IsNullOrEmpty(_path) && File.Exists(_path + CopyFile.BACKUP_SUFFIX))
                {
                    File.Move(_path + CopyFile.BACKUP_SUFFIX, _path, true);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_ABORT, string.Format("RemoveFile: undo {0} failed: {1}", _path, e.Message));
            }
            return OperationResult.Succeeded;
        }

        public OperationResult OnCompleted()
        {
            try
            {
                if (!string.IsNullOrEmpty(_path))
                {
                    File.Delete(_path + CopyFile.BACKUP_SUFFIX);
                }
            }
            catch (Exception e)
            {
                return new OperationResult(OperationState.OS_WARNING, string.Format("RemoveFile: backup of {0} not deleted: {1}", _path, e.Message));
            }
            return OperationResult.Succeeded;
        }
    }
}
