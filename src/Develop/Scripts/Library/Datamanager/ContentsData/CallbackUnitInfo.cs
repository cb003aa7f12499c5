public delegate void CallbackUnitInfo(bool bIn);
