function [fibexData, networkSize, logSize] = %--FILE_NAME--()
% %--FILE_NAME-- returns the FIBEX data of a CAN network, written by CANMMDataGenerator
% to %--FILE_PATH--
%
% [fibexData, networkSize, logSize] = %--FILE_NAME--();

fibexData = struct();
OPTS.step = 0;

