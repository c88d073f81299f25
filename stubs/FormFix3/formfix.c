int WorkerCanDestroy(void){return 1;}
