// Stands in for the platform's view model of the standard block library dialog: new blocks from the drawing, inserting the chosen one.
using System.Windows.Input;
using PLATIUM.Model.Libraries.BlockLibrary;

namespace PLATIUM.ViewModels.CommandVMs
{
    public partial class NormBlkLibVM : PLATIUM.ViewModels.Core.CommandVM
    {
        public NormBlkLibVM(BlockLibrary blockLibrary)
        {
            DrawingLibrary = blockLibrary;
        }

        /// <summary>The library the dialog shows.</summary>
        public BlockLibrary DrawingLibrary { get; }

        public Block SelectedBlock { get; set; }

        public ICommand CmdNewBlock => new Ath_CSharp.RelayCommand(o => NewBlock());

        public ICommand CmdInsert => new Ath_CSharp.RelayCommand(o => Insert(), o => SelectedBlock != null);

        /// <summary>Makes a block from the drawing and chooses it.</summary>
        public Block NewBlock()
        {
            Block block = CreateNewBlock();
            if (block != null)
            {
                SelectedBlock = block;
                NotifyPropertyChanged(nameof(SelectedBlock));
            }
            return block;
        }

        /// <summary>Inserts the chosen block into the drawing.</summary>
        public void Insert()
        {
            if (SelectedBlock != null)
            {
                InsertBlock(SelectedBlock);
            }
        }

        protected virtual Block CreateNewBlock()
        {
            return null;
        }

        protected virtual void InsertBlock(Block block)
        {
        }
    }
}
